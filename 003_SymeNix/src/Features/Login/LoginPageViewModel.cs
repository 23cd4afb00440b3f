/*
 * Backs the login screen: it holds the email, password and background image as change-notifying
 * properties, and exposes commands to log in, register or recover a password. Login stops with a
 * warning when there is no connectivity, then trims the email and validates the form. It then
 * calls the authentication service on a background thread and returns to the main thread to choose
 * the next page or show an error. The background image URL comes from cached settings at
 * construction and is refreshed after mobile settings are fetched in OnAppearing. A static
 * pre-populated user name is consumed by the next instance built.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.Helpers;
using SymeNix.Common.ViewModels;
using SymeNix.Extensions;
using SymeNix.Features.Register.Services;
using SymeNix.Services.Account;
using SymeNix.Services.Authentication;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Forms;

namespace SymeNix.Features.Login
{
    internal class LoginPageViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IRegistrationService _registrationService;
        private readonly IAccountService _accountService;
        private readonly ISettingsService _settingsService;
        private readonly IMobileSettingsService _mobileSettingsService;
        private string _userEmailAddress;
        private string _userPassword;
        private string _backgroundImageUrl;

        public string UserEmailAddress
        {
            get => _userEmailAddress;
            set
            {
                if (string.Equals(_userEmailAddress, value, StringComparison.Ordinal))
                {
                    return;
                }

                _userEmailAddress = value;
                RaisePropertyChanged(nameof(UserEmailAddress));
            }
        }

        public string UserPassword
        {
            get => _userPassword;
            set
            {
                if (string.Equals(_userPassword, value, StringComparison.Ordinal))
                {
                    return;
                }

                _userPassword = value;
                RaisePropertyChanged(nameof(UserPassword));
            }
        }

        /// <summary>
        /// The name is static, so it is shared by all instances; the constructor copies it into
        /// UserEmailAddress and clears it, so one assignment fills exactly one later login page.
        /// </summary>
        public static string PrepopulatedUserName { get; set; }

        public string BackgroundImageUrl
        {
            get => _backgroundImageUrl;
            set
            {
                if (string.Equals(_backgroundImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _backgroundImageUrl = value;
                RaisePropertyChanged(nameof(BackgroundImageUrl));
            }
        }

        public LoginPageViewModel(INavigationService navigationService, IAuthenticationService authenticationService,
            IUserInteractionService userInteractionService, IRegistrationService registrationService, IAccountService accountService, ISettingsService settingsService,
            IMobileSettingsService mobileSettingsService) : base(navigationService, userInteractionService)
        {
            _authenticationService = authenticationService;
            _registrationService = registrationService;
            _accountService = accountService;
            _settingsService = settingsService;
            _mobileSettingsService = mobileSettingsService;

            Title = "Login";

            // Cached settings give the page an image straight away, before OnAppearing fetches
            // fresh settings and replaces it.
            BackgroundImageUrl = _settingsService.MobileSettings.LoginImageUrl;

            LoginCommand = new AnalyticsDelegateCommand(async () => await Login());
            RegisterCommand = new AnalyticsDelegateCommand(async () => await Register());
            ForgotPasswordCommand = new AnalyticsDelegateCommand(async () => await ForgotPassword());
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);

            if (PrepopulatedUserName != null)
            {
                UserEmailAddress = PrepopulatedUserName;
                // Clearing after copying stops a later login page from being pre-filled with the
                // same name again.
                PrepopulatedUserName = null;
            }
        }

        #region OnAppearing Event
        public AnalyticsDelegateCommand OnAppearingCommand { get; }

        /// <summary>
        /// The fetch is awaited before the URL is read, so the URL comes from settings as they
        /// stand after the fetch.
        /// </summary>
        public async void OnAppearing()
        {
            await _mobileSettingsService.GetMobileSettings();
            BackgroundImageUrl = _settingsService.MobileSettings.LoginImageUrl;
        }
        #endregion

        #region Login Button

        /// <summary>
        /// Each command setter compares with Equals and raises PropertyChanged only when a
        /// different command is assigned; the constructor sets all three once.
        /// </summary>
        public AnalyticsDelegateCommand LoginCommand
        {
            get => _loginCommand;
            set
            {
                if (Equals(_loginCommand, value))
                {
                    return;
                }

                _loginCommand = value;
                RaisePropertyChanged(nameof(LoginCommand));
            }
        }

        private AnalyticsDelegateCommand _loginCommand;

        private async Task Login()
        {
            try
            {
                // A true result means the user was offline and has been warned, so login ends
                // without validating or calling the service.
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                {
                    return;
                }

                UserEmailAddress = UserEmailAddress?.Trim();
                if (await FormIsValid())
                {
                    // The progress dialog is disposed when the awaited Task.Run completes, after the
                    // main-thread callback has navigated or shown an error; what the callback
                    // throws reaches the catch below.
                    using (UserInteractionService.ShowProgressDialog("Logging in"))
                    {
                        await Task.Run(async () =>
                         {
                             // The login call runs on a thread-pool thread so the UI stays
                             // responsive while the progress dialog is shown.
                             var response = await _authenticationService.Login(UserEmailAddress, UserPassword);

                             // Navigation and popups touch the UI, so the outcome is handled on
                             // the main thread, and awaiting here holds the dialog open until it
                             // finishes.
                             await Device.InvokeOnMainThreadAsync(async () =>
                             {
                                 // Only a success with a verified email opens the dashboard;
                                 // comparing with true lets any other value fall to the later
                                 // branches.
                                 if (response.IsSuccess == true && response.Result.IsEmailVerified == true)
                                 {
                                     NavigationService.LoadDashboard();
                                 }
                                 else if (response.IsSuccess == true)
                                 {
                                     // For a successful login with an unverified email, the
                                     // entered credentials go to the registration service before
                                     // either follow-up page opens.
                                     _registrationService.AccountUsername = UserEmailAddress;
                                     _registrationService.AccountPassword = UserPassword;

                                     // The profile's HasRegistered flag chooses the page: a
                                     // registered account goes to email verification, otherwise
                                     // registration must be completed.
                                     if (_accountService.Profile.HasRegistered)
                                     {
                                         await NavigationService.AnalyticsNavigate("EmailNotVerifiedPage");
                                     }
                                     else
                                     {
                                         await NavigationService.AnalyticsNavigate("/ZaltedexNavigationPage/RegisterCompleteRegistrationPage");
                                     }
                                 }
                                 else
                                 {
                                     // Any unsuccessful response shows its ErrorMessage and leaves
                                     // the user on the login page.
                                     await UserInteractionService.ShowErrorMessagePopupAsync(response.ErrorMessage);
                                 }
                             });
                         });
                    }
                }
            }
            catch (Exception exception)
            {
                // Every step is awaited, so failures in the connectivity check, validation, the
                // service call or the main-thread callback all end here as a logged popup.
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
            }
        }
        #endregion

        #region Register

        public AnalyticsDelegateCommand RegisterCommand
        {
            get => _registerCommand;
            set
            {
                if (Equals(_registerCommand, value))
                {
                    return;
                }

                _registerCommand = value;
                RaisePropertyChanged(nameof(RegisterCommand));
            }
        }

        private AnalyticsDelegateCommand _registerCommand;

        private async Task Register()
        {
            // Register and ForgotPassword only navigate; neither passes the entered email or
            // password along.
            await NavigationService.AnalyticsNavigate("RegisterMobilePage");
        }

        #endregion

        #region Forgot Password

        public AnalyticsDelegateCommand ForgotPasswordCommand
        {
            get => _forgotPasswordCommand;
            set
            {
                if (Equals(_forgotPasswordCommand, value))
                {
                    return;
                }

                _forgotPasswordCommand = value;
                RaisePropertyChanged(nameof(ForgotPasswordCommand));
            }
        }

        private AnalyticsDelegateCommand _forgotPasswordCommand;

        private async Task ForgotPassword()
        {
            await NavigationService.AnalyticsNavigate("ForgottenPasswordPage");
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Rules run in order and only the first failure is reported; for example, an empty email
        /// and an empty password show just "You must enter an email address".
        /// </summary>
        private async Task<bool> FormIsValid()
        {
            var errorMessage = string.Empty;

            // Whitespace-only input counts as empty, so "   " is reported as missing rather than
            // as badly formatted.
            if (string.IsNullOrWhiteSpace(UserEmailAddress))
            {
                errorMessage = "You must enter an email address";
            }
            else if (!EmailUtilities.IsValidEmail(UserEmailAddress))
            {
                errorMessage = "The email is not in a valid format";
            }
            else if (string.IsNullOrWhiteSpace(UserPassword))
            {
                errorMessage = "You must enter a password";

            }

            // An empty message means every check passed; otherwise the popup is awaited before
            // false is returned, so Login skips the service call.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(errorMessage);
                return false;
            }

            return true;
        }


        #endregion

    }
}
