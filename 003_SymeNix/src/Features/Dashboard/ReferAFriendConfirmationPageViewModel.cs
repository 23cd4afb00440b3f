/*
 * Backs the page shown after a referral request has been sent. It exposes whether the SMS was
 * queued for later, the referee's number, an error string and fixed explanatory text. Its Dismiss
 * command unwinds the Shell navigation stack to its root. The hand-written setters raise change
 * notifications only when the value actually differs.
 */
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Forms;
using System;

namespace SymeNix.Features.Dashboard
{
    internal class ReferAFriendConfirmationPageViewModel : ViewModelBase
    {
        private bool _smsWillSendLater;
        private string _refereeMobileNumber;
        private string _errorText;
        private DashboardShellViewModel _Dashboard;

        /// <summary>
        /// The setter also raises for SMSWillSendLaterText, because that text is derived from this
        /// flag. Without it the bound label would keep its old text.
        /// </summary>
        public bool SMSWillSendLater
        {
            get { return _smsWillSendLater; }
            set
            {
                if (_smsWillSendLater == value) return;

                _smsWillSendLater = value;

                RaisePropertyChanged(nameof(SMSWillSendLaterText));
                RaisePropertyChanged(nameof(SMSWillSendLater));
            }
        }

        /// <summary>
        /// True gives the late-night notice; false gives an empty string, so the label shows
        /// nothing.
        /// </summary>
        public string SMSWillSendLaterText => SMSWillSendLater
            ? "It's a bit late. We'll send your friend an SMS in the morning."
            : "";

        public string ActionDescriptionText
        {
            get
            {
                return  "Your FREE minutes will be automatically added to your account when your friend signs up and makes their first offer purchase within 7 days.";
            }
        }
        public string RefereeMobileNumber
        {
            get => _refereeMobileNumber;
            set
            {
                // Ordinal comparison means an exact character match. Null replaced by null counts
                // as equal and raises nothing.
                if (String.Equals(_refereeMobileNumber, value, StringComparison.Ordinal)) return;

                _refereeMobileNumber = value;

                RaisePropertyChanged();
            }
        }
        public string ErrorText
        {
            get => _errorText;
            set
            {
                if (String.Equals(_errorText, value, StringComparison.Ordinal)) return;

                _errorText = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set only through this property. Nothing in this class reads it.
        /// </summary>
        public DashboardShellViewModel Dashboard
        {
            get => _Dashboard;
            set  {  SetProperty(ref _Dashboard, value); }
        }

        public ReferAFriendConfirmationPageViewModel(IUserInteractionService userInteractionService, INavigationService navigationService) : base(navigationService, userInteractionService)
        {   
            Title = "Checkout Confirmation";          
            DismissCommand = new AnalyticsDelegateCommand(Dismiss);
        }

        public AnalyticsDelegateCommand DismissCommand { get; }

        private async void Dismiss()
        {
            // The animated argument is false on Android and true on every other platform. So the
            // pop to root, which also removes the earlier refer-a-friend pages, is unanimated only
            // on Android.
            await Shell.Current.Navigation.PopToRootAsync(Xamarin.Forms.Device.RuntimePlatform != Device.Android);
        }
    }
}
