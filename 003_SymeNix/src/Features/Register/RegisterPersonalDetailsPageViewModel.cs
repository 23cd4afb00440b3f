/*
 * Drives the first registration step, where the page edits the registration details held by the
 * registration service. The Next command first checks the form locally and shows at most one error
 * popup. It then checks connectivity and, on a background task behind a progress dialog, asks the
 * service whether the email can be used. The result is handled on the main thread: either an error
 * popup, or the names are title-cased and the app navigates to the password page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.Helpers;
using SymeNix.Common.ViewModels;
using SymeNix.Extensions;
using SymeNix.Features.Register.Services;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Forms;

namespace SymeNix.Features.Register
{
    internal class RegisterPersonalDetailsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Reads the service's property on every access rather than caching it here.
        /// </summary>
        public RegistrationDetailsViewModel RegistrationDetails => _registrationService.RegistrationDetails;

        public AnalyticsDelegateCommand NextCommand { get => nextCommand;
            set => SetProperty(ref nextCommand, value); }

        public DateTime MaximumDateOfBirth { get => maximumDateOfBirth;
            set => SetProperty(ref maximumDateOfBirth, value); }

        private readonly IRegistrationService _registrationService;
        private AnalyticsDelegateCommand nextCommand;
        /// <summary>
        /// Set to today's local date at midnight, so a date of birth equal to today fails the check
        /// in FormIsValid (for example, today at 00:00 &gt;= today at 00:00).
        /// </summary>
        private DateTime maximumDateOfBirth = DateTime.Now.Date;

        public RegisterPersonalDetailsPageViewModel(INavigationService navigationService,
            IRegistrationService registrationService,
            IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            _registrationService = registrationService;

            Title = "Step 1";

            NextCommand = new AnalyticsDelegateCommand(Next);
        }

        /// <summary>
        /// Does nothing further when local validation fails, because FormIsValid has already shown
        /// its own popup.
        /// </summary>
        private async void Next()
        {
            if (await FormIsValid())
            {
                try
                {
                    // A true result means there is no connectivity, so the step stops before any
                    // remote call.
                    if (await UserInteractionService.WarnUserIfNoConnectivityAsync()) return;
                    using (UserInteractionService.ShowProgressDialog("Validating details"))
                    {
                        await Task.Run(async () =>
                        {
                            bool isEmailValid = await _registrationService.IsEmailValid(
                                RegistrationDetails.EmailAddress,
                                RegistrationDetails.MobileNumber);
                            // Marshals back to the main thread because this block shows popups and
                            // navigates; the callback is queued, not awaited.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (!isEmailValid)
                                {
                                    await UserInteractionService.ShowErrorMessagePopupAsync("The specified email is already taken. Please enter a different email and try again.");
                                }
                                else
                                {
                                    var textInfo = CultureInfo.InvariantCulture.TextInfo;
                                    // Invariant-culture title casing turns "jOHN" into "John", but
                                    // leaves an all-caps word such as "JOHN" unchanged.
                                    RegistrationDetails.FirstName = textInfo.ToTitleCase(RegistrationDetails.FirstName);
                                    RegistrationDetails.LastName = textInfo.ToTitleCase(RegistrationDetails.LastName);

                                    await NavigationService.AnalyticsNavigate(nameof(RegisterSetPasswordPage));
                                }
                            });

                        });
                    }
                }
                catch (Exception exception)
                {
                    await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
                }
            }
        }

        /// <summary>
        /// Later assignments to errorMessage replace earlier ones, so only one message is shown. A
        /// missing-field message overrides the email-format message. The past-date check runs only
        /// when no field is missing.
        /// </summary>
        private async Task<bool> FormIsValid()
        {
            var errorMessage = string.Empty;

            var listOfRequiredFields = new List<string>();

            if (string.IsNullOrWhiteSpace(RegistrationDetails.EmailAddress))
                listOfRequiredFields.Add("Email");
            if (string.IsNullOrWhiteSpace(RegistrationDetails.FirstName))
                listOfRequiredFields.Add("First Name");
            if (string.IsNullOrWhiteSpace(RegistrationDetails.LastName))
                listOfRequiredFields.Add("Last Name");
            if (!RegistrationDetails.DateOfBirth.HasValue)
                listOfRequiredFields.Add("Date of Birth");
            if (string.IsNullOrWhiteSpace(RegistrationDetails.PostalCode))
                listOfRequiredFields.Add("Postcode");
            // Gender counts as given if either flag is set.
            if (!RegistrationDetails.IsMale && !RegistrationDetails.IsFemale)
                listOfRequiredFields.Add("Gender");
            

            // This runs even when the email is blank; in that case its message is replaced by the
            // required-fields message below.
            if (!RegistrationDetails.EmailAddress.IsValidEmail())
            {
                errorMessage = "The format of the email address is invalid.";
            }

            if (listOfRequiredFields.Any())
            {
                errorMessage = "The following fields are required: " + string.Join(", ", listOfRequiredFields) + ".";
                // Adds a format hint whenever the date of birth is missing, alongside the list of
                // missing fields.
                if (!RegistrationDetails.DateOfBirth.HasValue)
                    errorMessage += Environment.NewLine + Environment.NewLine + "Please make sure that the Date of Birth is a valid date in the format dd/mm/yyyy.";
            }
            else
            {
                if (RegistrationDetails.DateOfBirth.HasValue && RegistrationDetails.DateOfBirth.Value >= MaximumDateOfBirth)
                    errorMessage = "Date Of Birth must be in the past.";
            }


            // Any non-blank message means failure: the popup is shown and false stops Next.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(errorMessage);
                return false;
            }

            return true;
        }
    }
}
