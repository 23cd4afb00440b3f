/*
 * Lets the user change their account email address: it starts from the profile's current email,
 * checks the edited value, asks the registration service to send a verification email to the new
 * address, then logs the user out. Before logout it places the new address in a static field on
 * LoginPageViewModel, so that page starts with it filled in.
 */
using SymeNix.Common.Helpers;
using Prism.Commands;
using SymeNix.Features.Login;
using SymeNix.Features.Register.Services;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.Generic;
using System;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using SymeNix.Commands;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditEmailAddress
{
    public class EditEmailAddressPageViewModel : EditProfileViewModelBase
    {
        private readonly IRegistrationService _registrationService;
        private string _newEmailAddress;
        /// <summary>
        /// Bound to the entry field; the setter raises PropertyChanged only when the text differs
        /// by ordinal comparison.
        /// </summary>
        public string NewEmailAddress
        {
            get { return _newEmailAddress; }
            set { if (string.Equals(_newEmailAddress, value)) { return; } _newEmailAddress = value; RaisePropertyChanged(); }
        }

        public DelegateCommand SaveCommand
        {
            get
            {
                // A new command object is built on every read of the property.
                return new AnalyticsDelegateCommand(new Action(Save));
            }
        }

        public EditEmailAddressPageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IUserInteractionService userInteractionService, IAccountService accountService, IRegistrationService registrationService)
            : base(dashboardShellViewModel, navigationService, userInteractionService, accountService)
        {
            _registrationService = registrationService;

            Title = "Edit Email Address";

            // Starting from the current email means the unchanged-address check fails until the
            // user edits the value.
            NewEmailAddress = _accountService.Profile.Email;
        }

        public async void Save()
        {
            // Nothing is sent unless the form check passes.
            if (await FormIsValid())
            {
                await ExecuteBackgroundWithCatchAsync(async () =>
                {
                    using (UserInteractionService.ShowProgressDialog("Updating email address"))
                    {
                        await _registrationService.SendEmailVerification(NewEmailAddress);

                        // Stored before logout so the login page can offer the address the
                        // verification was sent to.
                        LoginPageViewModel.PrepopulatedUserName = NewEmailAddress;
                        // Logout is posted to the UI thread and not awaited here, so it can run
                        // after the progress dialog's using block has ended.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await UserInteractionService.Logout(true);
                        });
                    }
                }
                , true);
            }
        }

        /// <summary>
        /// All three checks run, so one input can add more than one message; a blank entry can be
        /// reported as both invalid and required.
        /// </summary>
        protected override void Validate(List<string> errors)
        {
            if (EmailUtilities.IsValidEmail(NewEmailAddress) == false)
            {
                errors.Add("New email address is not valid.");
            }

            if (NewEmailAddress == _accountService.Profile.Email)
            {
                errors.Add("You have not changed the email address.");
            }

            if (string.IsNullOrWhiteSpace(NewEmailAddress))
            {
                errors.Add("New Email Address is Required.");
            }
        }
    }
}
