using System;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Extensions;
using SymeNix.Features.Register.Services;
using SymeNix.Services.Account;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Forms;

namespace SymeNix.Features.Register
{
    public class RegisterMobilePageViewModel : ViewModelBase
    {
        private readonly IRegistrationService _registrationService;
        private readonly ISettingsService _settingsService;
        private readonly IMobileSettingsService _mobileSettingsService;
        private string _phoneNumber;
        private string phoneNumber;
        public string PhoneNumber { get => phoneNumber; set => SetProperty(ref phoneNumber, value); }

        public RegisterMobilePageViewModel(INavigationService navigationService,
            IRegistrationService registrationService,
            IUserInteractionService userInteractionService,
            ISettingsService settingsService,
            IMobileSettingsService mobileSettingsService)
            : base(navigationService, userInteractionService)
        {
            _registrationService = registrationService;
            _settingsService = settingsService;
            _mobileSettingsService = mobileSettingsService;

            Title = "Mobile Number Sign Up";
            SendVerificationCommand = new AnalyticsDelegateCommand(SendVerification);
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
        }

        public AnalyticsDelegateCommand OnAppearingCommand { get; }

        public async void OnAppearing()
        {
            await _mobileSettingsService.GetMobileSettings();
            BackgroundImageUrl = _settingsService.MobileSettings.RegisterImageUrl;
        }

        private AnalyticsDelegateCommand sendVerificationCommand;
        public AnalyticsDelegateCommand SendVerificationCommand { get => sendVerificationCommand; set => SetProperty(ref sendVerificationCommand, value); }

        private string backgroundImageUrl;
        public string BackgroundImageUrl { get => backgroundImageUrl; private set => SetProperty(ref backgroundImageUrl, value); }

        private async void SendVerification()
        {
            // A null entry becomes empty and spaces are removed, e.g. "0412 345 678" gives
            // "0412345678"; only plain spaces are stripped, not tabs, dashes or brackets.
            _phoneNumber = (PhoneNumber ?? string.Empty).Replace(" ", "");

            try
            {
                // A true result means there is no connectivity and the user has already been
                // warned, so the send is skipped.
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                    return;

                if (await FormIsValid())
                {
                    using (UserInteractionService.ShowProgressDialog("Sending verification code"))
                    {
                        // The send runs on a worker thread, and the result is handled back on the
                        // main thread because setting the mobile number and navigating touch the
                        // UI; the progress dialog closes when this task finishes, after the
                        // navigation, and what the callback throws reaches the catch below.
                        await Task.Run(async () =>
                        {
                            var sendVerificationCodeResult = await _registrationService.SendVerificationCode(_phoneNumber, true);
                            await Device.InvokeOnMainThreadAsync(async () =>
                            {
                                // Any other outcome ends quietly: no navigation and no message,
                                // and the progress dialog closes when the task completes.
                                if (sendVerificationCodeResult.Result.VerificationSent == true)
                                {
                                    // The normalized number goes onto the registration service's
                                    // shared details before navigation starts.
                                    _registrationService.RegistrationDetails.MobileNumber = _phoneNumber;
                                    await NavigationService.AnalyticsNavigate(nameof(VerifyMobilePage));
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

        private async Task<bool> FormIsValid()
        {
            string message = string.Empty;

            // Repeats the same normalization, so the check runs on exactly the value that will be
            // sent, whoever calls this method.
            _phoneNumber = (PhoneNumber ?? string.Empty).Replace(" ", "");

            if (string.IsNullOrWhiteSpace(_phoneNumber))
            {
                message = "You must enter a mobile number";
            }

            // A non-empty message marks the form invalid; it is shown as a popup and false stops
            // the send.
            if (!string.IsNullOrWhiteSpace(message))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(message);
                return false;
            }

            return true;
        }
    }
}
