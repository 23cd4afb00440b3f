/*
 * Acts as the registration API gateway shared by the registration screens, and keeps the
 * in-progress RegistrationDetails between steps. It turns those details into a create-account
 * payload together with images and video held by the age verification service. On success it
 * stores the email and password so LoginToNewAccount can sign in, then clears them once login
 * yields an API key. The other methods wrap single API calls. SendVerificationCode and
 * UpdateEmailAddress also show popups for failure cases, and SendEmailVerification reports failure
 * by throwing.
 */
using Acr.UserDialogs;
using AutoMapper;
using SymeNix.Commands;
using SymeNix.Controls;
using SymeNix.Extensions.Types;
using SymeNix.Features.AgeVerification.Services;
using SymeNix.Models;
using SymeNix.Services.Authentication;
using SymeNix.Services.UserInteraction;

using Newtonsoft.Json;

using Prism.Mvvm;
using Prism.Navigation;

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Register.Services
{
    public class RegistrationService : IRegistrationService
    {
        /// <summary>
        /// A successful CreateAccount sets these and LoginToNewAccount clears them once it gets an
        /// API key; between those two calls they hold the new account's credentials.
        /// </summary>
        public string AccountUsername { get; set; }
        public string AccountPassword { get; set; }

        /// <summary>
        /// Starts as an empty details object and is replaced by another empty one after a
        /// successful CreateAccount, so the next registration starts from blank details.
        /// </summary>
        public RegistrationDetailsViewModel RegistrationDetails { get; set; } = new RegistrationDetailsViewModel();

        private readonly ISymeNixClient _apiClient;
        private readonly IMapper _mapper;
        private readonly IAuthenticationService _authenticationService;
        private readonly IAgeVerificationService _ageVerificationService;

        private readonly IUserInteractionService _userInteractionService;
        private readonly INavigationService _navigationService;

        public RegistrationService(ISymeNixClient apiClient
            , IMapper mapper
            , IAgeVerificationService ageVerificationService
            , IAuthenticationService authenticationService
            , IUserInteractionService userInteractionService
            , INavigationService navigationService)
        {
            _apiClient = apiClient;
            _mapper = mapper;
            _authenticationService = authenticationService;
            _ageVerificationService = ageVerificationService;
            _userInteractionService = userInteractionService;
            _navigationService = navigationService;
        }

        public async Task<bool> IsEmailValid(string email, string phoneNumber)
        {
            var response = await _apiClient.Registration.IsEmailValidAsync(new IsEmailValidPayload(email, phoneNumber));

            // Result is compared with true, so a false or a null result both give false.
            return response.Result == true;
        }

        public async Task<bool> IsEmailVerified(string email)
        {
            // Reuses the email-validity payload with no phone number.
            var response = await _apiClient.Registration.IsEmailVerifiedAsync(new IsEmailValidPayload(email, null));

            return response.Result == true;
        }

        public async Task<ApiResponseCreateAccountResult> CreateAccount(RegistrationDetailsViewModel registrationDetails)
        {
            var payload = _mapper.Map<CreateAccountPayload>(registrationDetails);

            // The null-conditional reads leave ProfileImage and Video null when there is no age
            // verification attempt; Video is read as bytes from the file at VideoPath only when a
            // path is set.
            payload.ProfileImage = _ageVerificationService.AgeVerificationAttempt?.ProfileImage;

            payload.Video = _ageVerificationService.AgeVerificationAttempt?.VideoPath?.GetBytesFromFile();

            if (registrationDetails.IsDateOfBirthVerified)
            {
                payload.AgeVerificationSkipped = true;
            }
            else
            {
                payload.AgeVerificationSkipped = false;
            }

            // A null or zero-length document image leaves the payload's DocumentImage as the
            // mapper produced it.
            if (_ageVerificationService.AgeVerificationAttempt?.DocumentImage?.Length > 0)
            {
                payload.DocumentImage = _ageVerificationService.AgeVerificationAttempt.DocumentImage;
            }

            var response = await _apiClient.Registration.CreateAccountAsync(payload);

            // Cleanup runs only on success: the recorded video file is deleted and its path
            // cleared. A failed call leaves the file and path in place, so a repeated
            // CreateAccount can attach the video again.
            if (response.IsSuccess == true)
            {
                _ageVerificationService.AgeVerificationAttempt?.VideoPath?.DeleteFile();

                if (_ageVerificationService.AgeVerificationAttempt != null)
                {
                    _ageVerificationService.AgeVerificationAttempt.VideoPath = null;
                }

                AccountUsername = registrationDetails.EmailAddress;
                AccountPassword = registrationDetails.Password;

                // Replaced after the credentials have been read from the old instance; any caller
                // still holding the old instance keeps it.
                RegistrationDetails = new RegistrationDetailsViewModel();
            }

            return response;
        }

        public async Task<ApiResponseLoginResult> LoginToNewAccount()
        {
            var loginResult = await _authenticationService.Login(AccountUsername, AccountPassword);

            // Credentials are cleared only when the login result carries a non-empty API key.
            // Otherwise they stay stored, so LoginToNewAccount can be called again with them.
            if (!String.IsNullOrEmpty(loginResult.Result.ApiKey))
            {
                AccountUsername = null;
                AccountPassword = null;
            }

            return loginResult;
        }

        public async Task<ApiResponseSendSmsVerificationResult> SendVerificationCode(string phoneNumber, bool promptForLoginIfAlreadyRegistered = true)
        {
            // Spaces are stripped before sending, so "01 23 45" becomes "012345"; all other
            // characters pass through unchanged.
            var payload = new SendSmsVerificationPayload
            {
                PhoneNumber = phoneNumber.Replace(" ", "")
            };

            var sendVerificationCodeResult = await _apiClient.Registration.SendSmsVerificationAsync(payload);

            // The popups are queued on the main thread and not awaited, so this method returns the
            // result straight away and callers can inspect it themselves.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The checks are exclusive and ordered: an existing password wins over an invalid
                // number, which wins over a sending error. If none of them is true, no popup is
                // shown.
                if (sendVerificationCodeResult.Result.PasswordAlreadySet == true)
                {
                    // With prompting on, the dialog offers two ways on: login or password reset,
                    // each of which clears the popup stack before navigating.
                    if (promptForLoginIfAlreadyRegistered)
                    {
                        var passwordAlreadySetDialogPopupViewModel = new DialogPopupPageViewModel()
                        {
                            BodyText = "An account with this mobile number already exists. Please login or reset your password using the email address associated with this mobile number.",
                            ContinueButtonText = "Login",
                            ContinueCommand = new Command(NavigateToLoginPage),
                            DismissButtonText = "Reset password",
                            DismissCommand = new Command(NavigateToForgottenPasswordPage),
                            Title = "Account already exists"
                        };

                        await _userInteractionService.ShowDialogPopupAsync(passwordAlreadySetDialogPopupViewModel);
                    }
                    else
                    {
                        await _userInteractionService.ShowErrorMessagePopupAsync("An account with this mobile number already exists.");
                    }
                }
                else if (sendVerificationCodeResult.Result.InvalidNumber == true)
                {
                    await _userInteractionService.ShowErrorMessagePopupAsync("The number you have entered is not a valid UK number. Please try again.");
                }
                else if (sendVerificationCodeResult.Result.ErrorSendingVerification == true)
                {
                    var model = new MessagePopupPageViewModel("Sorry, there was a problem sending your SMS. Please try again later or call us on 08001234567.", _navigationService, "Oops!");

                    // The number inside the message is made tappable and opens the dialer through
                    // a tel URI.
                    model.SetClickableText("08001234567", new Command(async () => await Launcher.OpenAsync(new Uri("tel://08001234567"))));

                    var errorPopup = new MessagePopupPage(model);

                    await _userInteractionService.ShowPopupAsync(errorPopup);
                }
            });

            return sendVerificationCodeResult;
        }

        /// <summary>
        /// This handler is bound to the dialog's continue button; being async void, the command
        /// does not await it.
        /// </summary>
        private async void NavigateToLoginPage()
        {
            await _navigationService.ClearPopupStackAsync(animate: true);

            await _navigationService.AnalyticsNavigate("/ZaltedexNavigationPage/HomePage/LoginPage");
        }

        private async void NavigateToForgottenPasswordPage()
        {
            await _navigationService.ClearPopupStackAsync(animate: true);

            await _navigationService.AnalyticsNavigate("/ZaltedexNavigationPage/HomePage/LoginPage/ForgottenPasswordPage");
        }

        public async Task<ApiResponseVerifySmsCodeResult> VerifySmsCode(string phoneNumber, string code)
        {
            var payload = new VerifySmsCodePayload
            {
                PhoneNumber = phoneNumber,
                Code = code
            };

            var response = await _apiClient.Registration.VerifySmsCodeAsync(payload);

            return response;
        }

        public async Task<ApiResponseVerifySmsCodeResult> VerifySmsCodeAndChangeNumber(string phoneNumber, string code)
        {
            var payload = new VerifySmsCodePayload
            {
                PhoneNumber = phoneNumber,
                Code = code
            };

            var response = await _apiClient.Registration.VerifySmsCodeAndChangeNumberAsync(payload);

            return response;
        }

        public async Task<ApiResponse> UpdateEmailAddress(string oldEmailAddress, string newEmailAddress, string password)
        {
            ApiResponse response = await _apiClient.Registration.UpdateEmailAddressAsync(new UpdateEmailAddressPayload(oldEmailAddress, newEmailAddress, password));

            // On failure the server's error message is shown, but the response is still returned,
            // so callers also see IsSuccess as false.
            if (response.IsSuccess == false)
            {
                await _userInteractionService.ShowErrorMessagePopupAsync(response.ErrorMessage);
            }

            return response;
        }

        public async Task SendEmailVerification(string emailAddress)
        {
            var response = await _apiClient.Registration.SetNewEmailAddressAsync(emailAddress);
            // Any IsSuccess other than true, including null, throws with the server's error
            // message, so callers must handle InvalidOperationException.
            if (response.IsSuccess != true) throw new InvalidOperationException(response.ErrorMessage);
        }

        public async Task<ApiResponseSendSmsReferAFriendResult> ReferAFriendSendSMS(string refereeMobileNumber)
        {
            // A pass-through with no popup and no error handling.
            return await _apiClient.Registration.ReferAFriendSendSMSAsync(refereeMobileNumber);
        }
    }
}
