/*
 * Backs the add-card page: it holds a new card that the form fills in, and Save validates it,
 * checks connectivity, sends it to the account service behind a progress dialog, then pops the
 * page. Validation runs first and shows one popup naming either the missing fields or the first
 * broken format rule, so a failing form sends no request. Cancel pops the page without saving. The
 * commands are created once in the constructor, and the property setters raise change
 * notifications only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace SymeNix.Features.Dashboard
{
    internal class DashboardPaymentDetailsAddCardPageViewModel : ViewModelBase
    {
        #region Fields

        private DashboardShellViewModel _dashboard;
        private readonly IAccountService _accountService;

        #endregion Fields

        #region Constructors

        public DashboardPaymentDetailsAddCardPageViewModel(DashboardShellViewModel dashboardShellViewModel, IAccountService accountService, Prism.Navigation.INavigationService navigationService, IUserInteractionService userInteractionService)
          : base(navigationService, userInteractionService)
        {
            Dashboard = dashboardShellViewModel;
            _accountService = accountService;

            CancelCommand = new AnalyticsDelegateCommand(Cancel);
            SaveCommand = new AnalyticsDelegateCommand(Save);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Starts as a fresh card flagged IsNewCard; the form edits this same instance in place,
        /// and FormIsValid and Save read from it.
        /// </summary>
        private CreditCardViewModel _card = new CreditCardViewModel() { IsNewCard = true };
        public CreditCardViewModel Card
        {
            get => _card;
            set
            {
                // Skips the PropertyChanged event when the same card is assigned again.
                if (Equals(_card, value))
                {
                    return;
                }

                _card = value;
                OnPropertyChanged(nameof(Card));
            }
        }

        public DashboardShellViewModel Dashboard
        {
            get => _dashboard;
            set
            {
                if (Equals(_dashboard, value))
                {
                    return;
                }

                _dashboard = value;
                OnPropertyChanged(nameof(Dashboard));
            }
        }

        /// <summary>
        /// Defaults to true; like the other setters it notifies only on a real change.
        /// </summary>
        private bool _tabBarIsVisible = true;
        public bool TabBarIsVisible
        {
            get => _tabBarIsVisible;
            set
            {
                if (_tabBarIsVisible == value)
                {
                    return;
                }

                _tabBarIsVisible = value;
                OnPropertyChanged(nameof(TabBarIsVisible));
            }
        }

        #endregion

        #region AnalyticsDelegateCommand

        #region CancelCommand

        public AnalyticsDelegateCommand CancelCommand
        {
            get => _cancelCommand;
            set
            {
                if (Equals(_cancelCommand, value))
                {
                    return;
                }

                _cancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }
        private AnalyticsDelegateCommand _cancelCommand;
        /// <summary>
        /// Pops this page off the Shell navigation stack, so anything typed into Card is discarded
        /// and never sent to the account service.
        /// </summary>
        private async void Cancel()
        {
            await Shell.Current.Navigation.PopAsync();
        }
        #endregion

        #region SaveCommand

        public AnalyticsDelegateCommand SaveCommand
        {
            get => _saveCommand;
            set
            {
                if (Equals(_saveCommand, value))
                {
                    return;
                }

                _saveCommand = value;
                OnPropertyChanged(nameof(SaveCommand));
            }
        }
        private AnalyticsDelegateCommand _saveCommand;
        /// <summary>
        /// Runs as the command handler. The steps are validation, then the connectivity check, then
        /// the save, and any failing step ends the method after showing its popup.
        /// </summary>
        private async void Save()
        {
            if (await FormIsValid())
            {
                try
                {
                    // verify we have connectivity
                    if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                    {
                        // A true result from the connectivity check stops the save before the
                        // progress dialog is shown.
                        return;
                    }

                    // The dialog lives for the using block and is disposed once the awaited
                    // background task finishes.
                    using (var progressDialogController = UserInteractionService.ShowProgressDialog("Saving card"))
                    {
                        // The service call runs on a worker thread so the UI stays responsive
                        // while the dialog is up.
                        await Task.Run(async () =>
                        {
                            var response = await _accountService.SaveCard(Card);
                            // The result is handled on the main thread because the error popup and
                            // the page pop are UI operations.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // On failure the service's error message is shown and the page
                                // stays open, so the user can correct the card and retry.
                                if (response.IsSuccess == false)
                                {
                                    await UserInteractionService.ShowErrorMessagePopupAsync($"There was an error saving your card: {response.ErrorMessage}");
                                    return;
                                }
                                await Shell.Current.Navigation.PopAsync();
                                
                            });
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Catches exceptions from the connectivity check and from the awaited save
                    // task, then shows them to the user and logs them.
                    await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
                }
            }
        }

        /// <summary>
        /// Collects every blank required field first. Only when none are blank does it check card
        /// number length, then CVC length, then expiry date, stopping at the first failure. Any
        /// message is shown in a popup and yields false.
        /// </summary>
        private async Task<bool> FormIsValid()
        {
            var message = string.Empty;
            var missingFields = new List<string>();

            if (string.IsNullOrWhiteSpace(Card.Number))
            {
                missingFields.Add("Card number");
            }

            if (string.IsNullOrWhiteSpace(Card.ExpiryDate))
            {
                missingFields.Add("Expiration date");
            }

            if (string.IsNullOrWhiteSpace(Card.Cvc))
            {
                missingFields.Add("3 digits on the back of your card");
            }

            if (string.IsNullOrWhiteSpace(Card.NameOnCard))
            {
                missingFields.Add("Cardholder");
            }

            if (missingFields.Any())
            {
                // Example: a blank number and a blank CVC give "The following fields are missing:
                // Card number, 3 digits on the back of your card."
                message = $"The following fields are missing: {string.Join(", ", missingFields)}.";
            }
            else if (Card?.Number?.Replace(" ", string.Empty)?.Length != 16)
            {
                // Spaces are stripped before counting, so "1234 5678 9012 3456" (19 characters)
                // counts as 16. Other characters, such as dashes, still count.
                message = "Card number must be 16 digits";
            }
            else if (Card.Cvc?.Length != 3)
            {
                message = "Card validation code must be 3 digits";
            }
            else if (DateTime.TryParseExact(Card?.ExpiryDate, "MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime expiryDate))
            {
                // "MM/yy" parses to the first day of that month at midnight, and adding one month
                // gives the first of the next month. The card therefore stays valid through the
                // whole of its expiry month.
                if (expiryDate.AddMonths(1) <= DateTime.Now)
                {
                    message = "Expiration date must be in the future";
                }
            }
            else
            {
                // Reached when the text does not match MM/yy exactly, for example with a
                // single-digit month or a four-digit year.
                message = "Expiration date is not a valid date";
            }

            if (!(string.IsNullOrWhiteSpace(message)))
            {
                await UserInteractionService.ShowErrorMessagePopupAsync(message);
                return false;
            }

            return true;
        }
        #endregion

        #endregion AnalyticsDelegateCommand
    }
}
