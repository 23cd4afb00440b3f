/*
 * Drives a forgotten-password screen: the user enters an email address, and the reset command
 * checks connectivity, validates the address, then asks the reset service to send a reset email
 * while a progress dialog is shown. The service result picks one of three popups: a confirmation
 * that returns to the previous page, an unknown-account prompt that leads to registration, or a
 * generic failure message. The appearing command loads mobile settings first and only then reads
 * the background image URL from the shared settings service, so that order matters. Exceptions in
 * the reset flow are reported and logged rather than rethrown.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Features.ForgottenPassword.Services;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Common.Helpers;
using SymeNix.Models;
using SymeNix.Extensions;
using SymeNix.Services.Account;
using Prism.Navigation;

namespace SymeNix.Features.ForgottenPassword
{
    /// <summary>
    /// All three commands are created once in the constructor; the page binds to them and to the
    /// email and background image properties.
    /// </summary>
    internal class ForgottenPasswordPageViewModel : ViewModelBase
    {
        private readonly IResetPasswordService _resetPasswordService;
        private readonly ISettingsService _settingsService;
        private readonly IMobileSettingsService _mobileSettingsService;

        public ForgottenPasswordPageViewModel(INavigationService navigationService, IResetPasswordService resetPasswordService,
            IUserInteractionService userInteractionService,
            ISettingsService settingsService,
            IMobileSettingsService mobileSettingsService) : base(navigationService, userInteractionService)
        {
            _resetPasswordService = resetPasswordService;
            Title = "Forgotten Password";
            ResetPasswordCommand = new AnalyticsDelegateCommand(ResetPassword);
            LoginCommand = new AnalyticsDelegateCommand(Login);
            _settingsService = settingsService;
            _mobileSettingsService = mobileSettingsService;
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
        }
        #region Properties

        private string _userEmailAddress;

        public string UserEmailAddress
        {
            get { return _userEmailAddress; }
            set
            {
                // The static string.Equals compares ordinally, so re-setting the same text raises
                // no PropertyChanged, while a change in letter case still counts as new.
                if (string.Equals(_userEmailAddress, value)) return;
                _userEmailAddress = value;
                RaisePropertyChanged(nameof(UserEmailAddress));
            }
        }
        private string _backgroundImageUrl;

        public string BackgroundImageUrl
        {
            get { return _backgroundImageUrl; }
            // Only OnAppearing sets this, so the view can read the image source but never change
            // it.
            private set
            {
                if (string.Equals(_backgroundImageUrl, value)) return;
                _backgroundImageUrl = value;
                RaisePropertyChanged(nameof(BackgroundImageUrl));
            }
        }
        public AnalyticsDelegateCommand OnAppearingCommand { get; }
        /// <summary>
        /// The settings fetch is awaited before MobileSettings is read, so the URL comes from
        /// freshly loaded settings; being async void, it returns to its caller at the first await.
        /// </summary>
        public async void OnAppearing()
        {
            await _mobileSettingsService.GetMobileSettings();
            BackgroundImageUrl = _settingsService.MobileSettings.PasswordForgottenImageUrl;
        }
        #endregion

        #region Commands
        private AnalyticsDelegateCommand _resetPasswordCommand;

        public AnalyticsDelegateCommand ResetPasswordCommand
        {
            get { return _resetPasswordCommand; }
            set
            {
                if (Equals(_resetPasswordCommand, value))
                    return;
                _resetPasswordCommand = value;
                RaisePropertyChanged(nameof(ResetPasswordCommand));
            }
        }

        /// <summary>
        /// Connectivity and form validity are checked first, and each returns early after showing
        /// its own message, so no request is sent; as async void, this try/catch is the only
        /// handler, and exceptions from inside Task.Run resurface at its await and land there too.
        /// </summary>
        private async void ResetPassword()
        {
            try
            {
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                    return;

                if (await FormIsValid() == false)
                    return;

                await Task.Run(async () =>
                {
                    ApiResponseResetPasswordResult result;
                    // The using disposes the progress dialog as soon as the request completes or
                    // throws, before any result popup is shown.
                    using (UserInteractionService.ShowProgressDialog("Requesting password reset"))
                    {
                        result = await _resetPasswordService.ResetPassword(UserEmailAddress);
                    }

                    // The confirmation needs both flags; IsSuccess true with IsEmailValid not true
                    // means the request worked but the address matched no account.
                    if (result.IsSuccess == true && result.Result.IsEmailValid == true)
                    {
                        var model = new DialogPopupPageViewModel
                        {
                            Title = "Reset password email sent",
                            BodyText = "Please check your mailbox for instructions on how to reset your password, and then login with your new password once it has been reset.",
                            ContinueButtonText = "Return to login screen",
                            ContinueCommand = new Command(async () =>
                            {
                                // Popups are cleared first, then GoBackAsync leaves this page and
                                // returns to the page that opened it.
                                await NavigationService.ClearPopupStackAsync();
                                await NavigationService.GoBackAsync();
                            }),
                            DismissCommand = new Command(async () =>
                            {
                                await NavigationService.ClearPopupStackAsync();
                            }),
                        };
                        await UserInteractionService.ShowPopupAsync(new DialogPopupPage(model));
                    }
                    else if (result.IsSuccess == true)
                    {
                        var model = new DialogPopupPageViewModel
                        {
                            Title = "Unknown account",
                            BodyText = "Our system does not recognize you as a member. Please Sign up for a new account or try again with a different email.",
                            ContinueButtonText = "Sign up",
                            ContinueCommand = new Command(async () =>
                            {
                                await NavigationService.ClearPopupStackAsync();
                                // Each "../" removes one page from the navigation stack before
                                // RegisterMobilePage is pushed, so two pages are dropped here.
                                await NavigationService.AnalyticsNavigate("../../RegisterMobilePage"); // to maintain a clean nav stack
                            }),
                            DismissCommand = new Command(async () =>
                            {
                                await NavigationService.ClearPopupStackAsync();
                            }),
                        };
                        await UserInteractionService.ShowPopupAsync(new DialogPopupPage(model));
                    }
                    else
                    {
                        // Reached whenever IsSuccess is not true.
                        await UserInteractionService.ShowFailureMessagePopupAsync("There was an error sending the password reset email.");
                    }
                });
            }
            catch (Exception ex)
            {
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
            }
        }
        private AnalyticsDelegateCommand _loginCommand;

        public AnalyticsDelegateCommand LoginCommand
        {
            get { return _loginCommand; }
            set
            {
                if (Equals(_loginCommand, value))
                    return;
                _loginCommand = value;
                RaisePropertyChanged(nameof(LoginCommand));
            }
        }
        /// <summary>
        /// Pushes LoginPage by name instead of going back, unlike the confirmation popup's continue
        /// action.
        /// </summary>
        private async void Login()
        {
            await NavigationService.AnalyticsNavigate("LoginPage");
        }
        #endregion
        #region Methods
        /// <summary>
        /// Shows only the first failing message and returns false; empty or whitespace-only input
        /// gets the "must enter" message, otherwise the trimmed value is format-checked, so
        /// surrounding spaces alone never cause a format error.
        /// </summary>
        private async Task<bool> FormIsValid()
        {
            var errorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(UserEmailAddress))
            {
                errorMessage = "You must enter an email address";
            }
            else if (EmailUtilities.IsValidEmail(UserEmailAddress.Trim()) == false)
            {
                errorMessage = "The format of the email address is invalid";
            }

            // errorMessage stays empty only when both checks pass, so its emptiness serves as the
            // validity test.
            if (string.IsNullOrWhiteSpace(errorMessage) == false)
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(errorMessage);
                return false;
            }

            return true;
        }
        #endregion
    }
}
