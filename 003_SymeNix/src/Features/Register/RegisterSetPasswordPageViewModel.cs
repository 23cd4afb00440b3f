/*
 * Checks the password entered during registration and moves the user to the next registration
 * page. The password fields live on the registration service's shared details object, so values
 * typed on earlier or later pages are the same ones checked here. Next runs FormIsValid, which
 * shows an error popup and returns false on failure. On success it goes to the terms page when
 * date of birth is already verified, or to the profile photo page otherwise.
 */
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Extensions;
using SymeNix.Features.Register.Services;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using DelegateCommand = SymeNix.Commands.AnalyticsDelegateCommand;

namespace SymeNix.Features.Register
{
    class RegisterSetPasswordPageViewModel : ViewModelBase
    {
        readonly IRegistrationService _registrationService;

        /// <summary>
        /// Bound to the view, and the same value feeds the length error text, so both always agree.
        /// </summary>
        int passwordMinimumLength = 8;
        DelegateCommand next;

        public int PasswordMinimumLength
        {
            get { return passwordMinimumLength; }
            set { SetProperty(ref passwordMinimumLength, value); }
        }

        public RegistrationDetailsViewModel RegistrationDetails
        {
            // Reads through to the service on every access, so this page always sees the details
            // object the service currently holds.
            get { return _registrationService.RegistrationDetails; }
        }

        public DelegateCommand NextCommand
        {
            get { return next; }
            set { SetProperty(ref next, value); }
        }

        public RegisterSetPasswordPageViewModel(
            INavigationService navigationService,
            IRegistrationService registrationService,
            IUserInteractionService userInteractionService)
            : base(navigationService, userInteractionService)
        {
            _registrationService = registrationService;
            Title = "Step 2";

            NextCommand = new DelegateCommand(Next);
        }

        async void Next()
        {
            // On failure nothing more happens here, because FormIsValid has already shown the
            // popup.
            if (await FormIsValid())
            {
                // if DOB has already been verified, skip over the photo ID page and goto Terms & Conditions
                if(RegistrationDetails.IsDateOfBirthVerified)
                {
                    await NavigationService.AnalyticsNavigate("RegisterTermsAndConditionsPage");
                }
                else
                {
                    await NavigationService.AnalyticsNavigate("VerifyAgeTakeProfilePhotoPage");
                }

            }
        }

        async Task<bool> FormIsValid()
        {
            string errorMessage = string.Empty;

            // A seven-character password fails this when the minimum is 8, and whitespace-only
            // input fails regardless of length.
            if (string.IsNullOrWhiteSpace(RegistrationDetails.Password) ||
                RegistrationDetails.Password.Length < PasswordMinimumLength)
            {
                errorMessage = string.Format("Your password must be at least {0} characters.", PasswordMinimumLength);
            }
            else if (string.Compare(RegistrationDetails.Password, RegistrationDetails.ConfirmPassword) != 0)
            {
                errorMessage = "The entered passwords do not match.";
            }

            // Stays empty only when both checks passed.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(errorMessage);
                return false;
            }

            return true;
        }
    }
}
