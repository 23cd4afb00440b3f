/*
 * Shared base for the edit-profile pages. It holds the dashboard shell view model and the account
 * service passed in by subclasses, and offers a back command that pops the Shell navigation stack.
 * Subclasses override Validate to append error messages. FormIsValid runs that hook and, if
 * anything was added, shows every message in one error popup and returns false, so a caller checks
 * it before saving.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

#endregion

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails
{
    public abstract class EditProfileViewModelBase : ViewModelBase
    {
        protected readonly IAccountService _accountService;
        private DashboardShellViewModel _dashboard;

        public DashboardShellViewModel Dashboard
        {
            get => _dashboard;
            // Private, so only the constructor assigns it; the Equals guard skips a redundant
            // change notification.
            private set
            {
                if (Equals(_dashboard, value))
                {
                    return;
                }

                _dashboard = value;
                RaisePropertyChanged(nameof(Dashboard));
            }
        }

        public DelegateCommand BackCommand => new AnalyticsDelegateCommand(async () => await NavigateBack());

        public EditProfileViewModelBase(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IUserInteractionService userInteractionService, IAccountService accountService) : base(navigationService, userInteractionService)
        {
            Dashboard = dashboardShellViewModel;
            _accountService = accountService;
        }

        protected async Task NavigateBack()
        {
            // Goes through Shell's navigation stack rather than the Prism INavigationService given
            // to the base.
            await Shell.Current.Navigation.PopAsync();
        }

        /// <summary>
        /// Adds nothing by default, so FormIsValid returns true for subclasses that don't override
        /// it.
        /// </summary>
        protected virtual void Validate(List<string> errors)
        {
        }

        protected async Task<bool> FormIsValid()
        {
            var errors = new List<string>();
            Validate(errors);
            if (errors.Any())
            {
                // For example, errors "Name required" and "Email invalid" become two lines in a
                // single popup.
                var errorMessage = string.Join(System.Environment.NewLine, errors);
                await UserInteractionService.ShowErrorMessagePopupAsync(errorMessage);
                return false;
            }

            return true;
        }
    }
}
