/*
 * Backs a page shown when a registered email address is still unverified. It keeps two addresses:
 * the account username, held in the shared registration service, and an editable EmailAddress
 * copied from it at construction. Continue asks the service whether the stored username is
 * verified and, if so, navigates on the main thread to the dashboard or to the
 * registration-completed page. UpdateEmailAddress validates the edited address and sends it with
 * the old username and stored password. On success it writes the new address back into the
 * registration state and goes back. Appearing loads mobile settings to pick the background image.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using SymeNix.Common.Helpers;
using SymeNix.Common.ViewModels;
using SymeNix.Commands;
using SymeNix.Extensions;
using SymeNix.Features.Register.Services;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Authentication;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SymeNix.Features.Register.Pages.Complete_Registration
{
    internal class EmailNotVerifiedPageViewModel : ViewModelBase
    {
        private readonly IRegistrationService _registrationService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IAccountService _accountService;
        private readonly ISettingsService _settingsService;
        private readonly IMobileSettingsService _mobileSettingsService;

        /// <summary>
        /// Has no backing field of its own: it reads and writes AccountUsername on the registration
        /// service, so any other code sharing that service sees the same value.
        /// </summary>
        public string RegisteredEmailAddress
        {
            get { return _registrationService.AccountUsername; }
            set
            {
                if (string.Equals(RegisteredEmailAddress, value))
                {
                    return;
                }

                _registrationService.AccountUsername = value;
                RaisePropertyChanged();
            }
        }

        private string _emailAddress;
        /// <summary>
        /// The user's editable copy, which differs from AccountUsername until an update succeeds.
        /// </summary>
        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                if (string.Equals(_emailAddress, value))
                {
                    return;
                }

                _emailAddress = value;
                RaisePropertyChanged();
            }
        }

        public EmailNotVerifiedPageViewModel(
            INavigationService navigationService,
            IUserInteractionService userInteractionService,
            IRegistrationService registrationService,
            IAuthenticationService authenticationService,
            IAccountService accountService,
            ISettingsService settingsService,
            IMobileSettingsService mobileSettingsService
        )
            : base(navigationService, userInteractionService)
        {
            Title = "Email Address Not Verified";

            ContinueCommand = new AnalyticsDelegateCommand(Continue);
            UpdateEmailAddressCommand = new AnalyticsDelegateCommand(UpdateEmailAddress);

            _registrationService = registrationService;
            _authenticationService = authenticationService;
            _accountService = accountService;
            _settingsService = settingsService;
            _mobileSettingsService = mobileSettingsService;

            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);

            // Seeding goes through the setter, so a property-change notification is raised during
            // construction.
            EmailAddress = _registrationService.AccountUsername;
        }

        private string _backgroundImageUrl;
        public string BackgroundImageUrl
        {
            get { return _backgroundImageUrl; }
            private set
            {
                if (string.Equals(_backgroundImageUrl, value))
                {
                    return;
                }

                _backgroundImageUrl = value;
                RaisePropertyChanged();
            }
        }

        public AnalyticsDelegateCommand OnAppearingCommand { get; }
        /// <summary>
        /// The settings fetch is awaited before MobileSettings is read, so LoginImageUrl comes from
        /// the freshly loaded settings; the setter skips notification when the URL is unchanged.
        /// </summary>
        public async void OnAppearing()
        {
            await _mobileSettingsService.GetMobileSettings();
            BackgroundImageUrl = _settingsService.MobileSettings.LoginImageUrl;
        }
        private AnalyticsDelegateCommand _continueCommand;
        public AnalyticsDelegateCommand ContinueCommand
        {
            get { return _continueCommand; }
            set
            {
                if (Equals(_continueCommand, value))
                {
                    return;
                }

                _continueCommand = value;
                RaisePropertyChanged();
            }
        }
        private async void Continue()
        {
            // A true result means no connection and the user has already been warned, so the
            // command stops before showing the progress dialog.
            if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
            {
                return;
            }

            using (UserInteractionService.ShowProgressDialog("Confirming email verification"))
            {
                try
                {
                    // The verification check runs on a background thread, so navigation, which
                    // touches the UI, is dispatched back to the main thread.
                    await Task.Run(async () =>
                    {
                        var isEmailVerified = await _registrationService.IsEmailVerified(_registrationService.AccountUsername);
                        // When the address is not yet verified nothing happens: the progress
                        // dialog closes and the user stays on this page.
                        if (isEmailVerified)
                        {
                            // Profiles already marked as registered skip the completion page and
                            // go straight to the dashboard.
                            if (_accountService.Profile.HasRegistered)
                            {
                                MainThread.BeginInvokeOnMainThread(() => NavigationService.LoadDashboard(false));
                            }
                            else
                            {
                                MainThread.BeginInvokeOnMainThread(async () => await NavigationService.AnalyticsNavigate("/RegisterRegistrationCompletedPage"));
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions thrown by the background verification check reach this handler
                    // because the Task.Run call is awaited.
                    await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                }
            }
        }

        private AnalyticsDelegateCommand _updateEmailAddressCommand;
        public AnalyticsDelegateCommand UpdateEmailAddressCommand
        {
            get { return _updateEmailAddressCommand; }
            set
            {
                if (Equals(_updateEmailAddressCommand, value))
                {
                    return;
                }

                _updateEmailAddressCommand = value;
                RaisePropertyChanged();
            }
        }
        private async void UpdateEmailAddress()
        {
            try
            {
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                {
                    return;
                }

                // FormIsValid shows its own error popup, so a false result simply ends the command
                // without further feedback.
                if (await FormIsValid())
                {
                    using (UserInteractionService.ShowProgressDialog("Updating email address"))
                    {
                        await Task.Run(async () =>
                        {
                            // The lookup uses the current AccountUsername as the old address, so
                            // after one successful change a second change starts from the updated
                            // address.
                            var response = await _registrationService.UpdateEmailAddress(_registrationService.AccountUsername, EmailAddress, _registrationService.AccountPassword);
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                // On a failed response nothing is written back and the page stays
                                // open with the edited address still in the field.
                                if (response.IsSuccess == true)
                                {
                                    // Updating AccountUsername makes a later Continue on the
                                    // previous page check the new address, and RegistrationDetails
                                    // is kept in step with it.
                                    _registrationService.AccountUsername = EmailAddress;
                                    _registrationService.RegistrationDetails.EmailAddress = EmailAddress;
                                    await NavigationService.GoBackAsync();
                                }
                            });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Only one message is ever shown: for "   " the emptiness check wins and reports a missing
        /// address, and the format check runs only on non-blank input.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> FormIsValid()
        {
            var errorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(EmailAddress))
            {
                errorMessage = "You must enter an email address";
            }
            else if (!EmailUtilities.IsValidEmail(EmailAddress))
            {
                errorMessage = "The format of the email address is invalid.";
            }

            // The initial empty string counts as no error, so reaching this with neither branch
            // taken returns true.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(errorMessage);
                return false;
            }

            return true;
        }
    }
}
