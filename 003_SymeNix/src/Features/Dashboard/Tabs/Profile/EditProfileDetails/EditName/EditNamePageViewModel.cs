/*
 * Lets the user change the account's first and last name. The constructor fills both fields from
 * the account service's current profile, and saving passes the edited values back to that service,
 * then returns to the previous page. Validate reports one message for each blank field.
 */
using System.Collections.Generic;
using SymeNix.Commands;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditName
{
    public class EditNamePageViewModel : EditProfileViewModelBase
    {
        private string _firstName;
        private string _lastName;

        public string FirstName
        {
            get => _firstName;
            set
            {
                SetProperty(ref _firstName, value);
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                SetProperty(ref _lastName, value);
            }
        }

        /// <summary>
        /// The expression body builds a new command wrapping Save on every read of the property.
        /// </summary>
        public DelegateCommand SaveCommand => new AnalyticsDelegateCommand(Save);

        public EditNamePageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IUserInteractionService userInteractionService, IAccountService accountService) 
            : base(dashboardShellViewModel, navigationService, userInteractionService, accountService)
        {
            Title = "Edit Name";
            FirstName = _accountService.Profile.FirstName;
            LastName = _accountService.Profile.LastName;
        }

        public async void Save()
        {
            // Nothing is sent unless FormIsValid resolves to true.
            if (await FormIsValid())
            {
                await ExecuteBackgroundWithCatchAsync(async () =>
                {
                    await _accountService.UpdateName(FirstName, LastName);
                    // Navigation back is queued onto the main thread instead of running inside the
                    // delegate given to ExecuteBackgroundWithCatchAsync, and only once UpdateName
                    // has completed.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await NavigateBack();
                    });
                }, true);

            }
        }

        /// <summary>
        /// Whitespace counts as empty, so "  " for FirstName adds one message; if both names are
        /// blank, two messages are added, first name first.
        /// </summary>
        protected override void Validate(List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                errors.Add("First Name is Required");
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                errors.Add("Last Name is Required");
            }
        }
    }
}
