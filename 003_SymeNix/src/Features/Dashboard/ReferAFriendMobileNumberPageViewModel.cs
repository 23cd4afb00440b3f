/*
 * Backs the page where the user enters a friend's UK mobile number to refer them. Accept checks
 * connectivity, then runs the local validation, which writes any messages to ErrorText. When both
 * pass, it opens a progress dialog and calls the registration service on a background thread.
 * CallReferAFriendAPI turns the response flags into one outcome: either navigation to the
 * confirmation page, or hiding the dialog and showing a matching popup. The spaceless number field
 * is scratch state rewritten by both validation and the API call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend;
using SymeNix.Features.Register.Services;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    internal class ReferAFriendMobileNumberPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Rewritten from the current input by Validate and again just before the API call, so it
        /// is never read stale.
        /// </summary>
        private string _refereeMobileNumberWithoutSpaces;
        private readonly IRegistrationService _registrationService;
        private readonly ISettingsService _settingsService;
        private string _RefereeMobileNumber;
        private string _ErrorText;
        private DashboardShellViewModel _Dashboard;

        public string RefereeMobileNumber
        {
            get => _RefereeMobileNumber;
            set
            {
                if (String.Equals(_RefereeMobileNumber, value, StringComparison.Ordinal)) return;

                _RefereeMobileNumber = value;

                RaisePropertyChanged();
            }
        }

        public string ErrorText
        {
            get => _ErrorText;
            set
            {
                if (String.Equals(_ErrorText, value, StringComparison.Ordinal)) return;

                _ErrorText = value;

                RaisePropertyChanged();
            }
        }

        public DashboardShellViewModel Dashboard
        {
            get => _Dashboard;
            set { SetProperty(ref _Dashboard, value); }
        }

        public ReferAFriendMobileNumberPageViewModel(DashboardShellViewModel dashboardShellViewModel, IRegistrationService registrationService, ISettingsService settingsService, INavigationService navigationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {   
            Title = "Refer a Friend";
            Dashboard = dashboardShellViewModel;
            _registrationService = registrationService;
            _settingsService = settingsService;
            AcceptCommand = new AnalyticsDelegateCommand(Accept);
        }

        private AnalyticsDelegateCommand _AcceptCommand;

        public AnalyticsDelegateCommand AcceptCommand
        {
            get => _AcceptCommand;
            set { SetProperty(ref _AcceptCommand, value); }
        }

        private async void Accept()
        {
            // Short-circuit order: when offline, FormIsValid is not evaluated, so ErrorText is
            // left as it was.
            if (await UserInteractionService.WarnUserIfNoConnectivityAsync() || !FormIsValid())
            {
                return;
            }
            try
            {
                // The dialog is passed down so the error branches can hide it before their popup
                // appears. The using block still disposes it once the call finishes.
                using (var progressDialog = UserInteractionService.ShowProgressDialog("Sending SMS ..."))
                {
                    await Task.Run(async () =>
                    {
                        await CallReferAFriendAPI(progressDialog);
                    });
                }
            }
            catch (Exception exception)
            {
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
            }
        }

        private async Task CallReferAFriendAPI(IProgressDialog progressDialog)
        {
            // Strips every space from the current input, for example "07 12" becomes "0712".
            _refereeMobileNumberWithoutSpaces = RefereeMobileNumber.Replace(" ", "");
            var apiResponse = await _registrationService.ReferAFriendSendSMS(_refereeMobileNumberWithoutSpaces);

            // The is-true pattern treats false, and null if the flag is nullable, as failure,
            // sending the request to the final else.
            if (apiResponse.IsSuccess is true)
            {
                // The flags are tested in a fixed order and the first true one wins. If SMSSent is
                // true, only navigation happens, whatever the other flags say.
                if (apiResponse.Result.SMSSent is true)
                {                    
                    // This branch never calls Hide. The dialog closes when the using block in
                    // Accept disposes it, which can happen before the queued push runs.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // GetValueOrDefault turns a null queued flag into the type's default,
                        // false for a bool.
                        await Shell.Current.Navigation.PushAsync(new ReferAFriendConfirmationPage(apiResponse.Result.SMSPutInQueueToSendLater.GetValueOrDefault()));
                    });
                }
                else if (apiResponse.Result.ActiveReferralAlreadyExists is true)
                {
                    progressDialog.Hide();
                    // Any count of 1 or less, including 0 or negatives, reads "1 day". A count of
                    // 3 reads "3 days".
                    var dayText = apiResponse.Result.DaysLeftUntilReferralExpires <= 1 ? "1 day" : $"{apiResponse.Result.DaysLeftUntilReferralExpires} days";
                    var dialogMessage = $"Only one customer can refer a friend at one time. If someone has already referred your friend and they have not accepted, you can refer them again in {dayText}.";
                    await UserInteractionService.ShowErrorMessagePopupAsync(dialogMessage);                   
                }
                else if (apiResponse.Result.ErrorSendingVerification is true)
                {
                    progressDialog.Hide();
                    await UserInteractionService.ShowFailureMessagePopupAsync("There was an error referring your friend.");                    
                }
                else if (apiResponse.Result.InvalidNumber is true)
                {
                    progressDialog.Hide();
                    await UserInteractionService.ShowErrorMessagePopupAsync("This isn't a valid UK Mobile number.");                    
                }
                else if (apiResponse.Result.MaxReferralPerDayCountLimitReached is true)
                {
                    progressDialog.Hide();
                    await UserInteractionService.ShowErrorMessagePopupAsync("You've referred 5 friends today - you can refer more tomorrow.");                    
                }
                else if (apiResponse.Result.RefereeAccountAlreadyExists is true)
                {
                    progressDialog.Hide();
                    await UserInteractionService.ShowInformationMessagePopupAsync("Thank you, but your friend is already a member of Brightwave.");                    
                }
                else
                {
                    // Reached when the call succeeded but none of the recognised flags was set.
                    progressDialog.Hide();
                    await UserInteractionService.ShowFailureMessagePopupAsync("There was an error referring your friend.");
                }
            }
            else
            {
                // The request itself failed, so the same generic failure message is shown.
                progressDialog.Hide();
                await UserInteractionService.ShowFailureMessagePopupAsync("There was an error referring your friend.");
            }
        }
        /// <summary>
        /// The checks run in order: empty, then the 07 prefix, then length 11, then digits only.
        /// Each returns at the first failure, so at most one message is added. A null input counts
        /// as empty. For example, "0712345678a" passes prefix and length, then fails the digit
        /// check.
        /// </summary>
        private void Validate(List<string> errors)
        {
            _refereeMobileNumberWithoutSpaces = (_RefereeMobileNumber ?? "").Replace(" ", "");
            if (string.IsNullOrWhiteSpace(_refereeMobileNumberWithoutSpaces))
            {
                errors.Add("UK Mobile Number is required");
                return;
            }

            if (!_refereeMobileNumberWithoutSpaces.StartsWith("07"))
            {
                errors.Add("UK Mobile Numbers start with 07");
                return;
            }

            if (_refereeMobileNumberWithoutSpaces.Length != 11)
            {
                errors.Add("Wrong length - UK Mobiles are 11 digits");
                return;
            }
            if (!_refereeMobileNumberWithoutSpaces.All(char.IsDigit))
            {
                errors.Add("Numbers only please - UK Mobile Number is required");
            }
        }

        /// <summary>
        /// Any messages are joined with newlines into ErrorText and the method returns false. On
        /// success ErrorText is not changed.
        /// </summary>
        private bool FormIsValid()
        {
            var errors = new List<string>();
            Validate(errors);
            if (errors.Any())
            {
                var text = String.Join(Environment.NewLine, errors);
                ErrorText = text;
                return false;
            }
            return true;
        }
    }
}
