/*
 * Drives a checkout screen. It offers a card payment method on every platform and a wallet method
 * on Android or iOS, lists saved cards and offers, and lets the user pick a card, redeem a voucher
 * and start payment. The basket on EcommerceService holds the shared state: the selected card, the
 * voucher code and amount, and the Stripe token. CheckOut asks the service for a checkout session.
 * A returned URL opens a payment web page, a successful session without a URL pays by voucher
 * alone, and either success ends with a confirmation page left alone on the navigation stack.
 * OnAppearing reloads data and subscribes to Stripe messages, and OnDisappearing removes those
 * subscriptions, so the two calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SymeNix.Commands;
using SymeNix.Common;
using SymeNix.Common.ViewModels;
using SymeNix.Controls.Payment;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using FFImageLoading;
using Microsoft.AppCenter.Crashes;
using Prism;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard {
    public class CheckOutPageViewModel : ViewModelBase {
        /// <summary>
        /// These names are stored as PaymentMethod.Name and compared in the constructor,
        /// FormIsValid and SelectPaymentMethod, so renaming one changes which branch those
        /// comparisons take.
        /// </summary>
        private const string CardPaymentMethod = "CardPaymentMethod";
        private const string DigitalWalletPaymentMethod = "DigitalWalletPaymentMethod";
        private readonly IAccountService _accountService;
        /// <summary>
        /// The constructor fills this list with Add, which raises no change notification.
        /// SelectPaymentMethod later replaces the list with a copy so that bindings refresh.
        /// </summary>
        private IList<PaymentMethod> _paymentMethods = new List<PaymentMethod>();
        private PaymentMethod _selectedPaymentMethod;
        private DashboardShellViewModel _dashboard;
        private IEnumerable<Offer> _offers;
        private IEnumerable<CreditCardViewModel> _savedCards;
        private TimeSpan _imageCacheDuration = TimeSpan.FromMinutes(30);
        private IPaymentOverlayPopupPage _popupPage;
        private AnalyticsDelegateCommand _onAppearingCommand;
        private AnalyticsDelegateCommand _onDisappearingCommand;
        private AnalyticsDelegateCommand<Offer> _buyOfferCommand;
        private AnalyticsDelegateCommand _cancelCommand;
        private AnalyticsDelegateCommand _addCardCommand;
        private AnalyticsDelegateCommand<CreditCardViewModel> _selectCardCommand;
        private String _voucherCode;
        private String _redeemVoucherButtonText = "Redeem";
        /// <summary>
        /// Has three states: null means no voucher has been checked or it was removed, true means
        /// the server accepted it, and false means it was rejected.
        /// </summary>
        private Boolean? _isVoucherValid;
        private Boolean _isCardSelectionVisible;

        /// <summary>
        /// Raised through InvokeScrollToTop when the basket's SelectedOffer changes and when a
        /// voucher is applied or removed.
        /// </summary>
        public event EventHandler ScrollToTop;

        public IEcommerceService EcommerceService { get; }

        public IList<PaymentMethod> PaymentMethods {
            get => _paymentMethods;
            set {
                // Equals on two lists compares references, so assigning a fresh copy of the same
                // items always raises PropertyChanged. SelectCard and SelectPaymentMethod rely on
                // this to redraw their selection flags.
                if (Equals(PaymentMethods, value)) {
                    return;
                }

                _paymentMethods = value;
                RaisePropertyChanged(nameof(PaymentMethods));
            }
        }

        public PaymentMethod SelectedPaymentMethod {
            get => _selectedPaymentMethod;
            set {
                if (Equals(_selectedPaymentMethod, value)) {
                    return;
                }

                _selectedPaymentMethod = value;
                RaisePropertyChanged(nameof(SelectedPaymentMethod));
            }
        }

        public DashboardShellViewModel Dashboard {
            get => _dashboard;
            set {
                if (Equals(_dashboard, value)) {
                    return;
                }

                _dashboard = value;
                RaisePropertyChanged(nameof(Dashboard));
            }
        }

        public IEnumerable<Offer> Offers {
            get => _offers;
            set {
                if (Equals(Offers, value)) {
                    return;
                }

                _offers = value;
                RaisePropertyChanged(nameof(Offers));
            }
        }

        public IEnumerable<CreditCardViewModel> SavedCards {
            get => _savedCards;
            set {
                if (Equals(SavedCards, value)) {
                    return;
                }

                _savedCards = value;
                RaisePropertyChanged(nameof(SavedCards));
            }
        }

        public TimeSpan ImageCacheDuration {
            get => _imageCacheDuration;
            set {
                if (TimeSpan.Equals(_imageCacheDuration, value)) {
                    return;
                }

                _imageCacheDuration = value;
                RaisePropertyChanged(nameof(ImageCacheDuration));
            }
        }

        /// <summary>
        /// The injected page is handed to each PaymentOverlayPopupPage, and CheckOut asks it
        /// whether Chrome custom tabs are supported.
        /// </summary>
        private IPaymentOverlayPopupPage PopupPage {
            get => _popupPage;
            set {
                if (Equals(_popupPage, value)) {
                    return;
                }

                _popupPage = value;
                RaisePropertyChanged(nameof(PopupPage));
            }
        }

        /// <summary>
        /// The order of steps matters here. EcommerceService must be assigned before the first
        /// SelectCard call, because SelectCard reads EcommerceService.Basket. SavedCards must also
        /// be copied from settings before that call, because SelectCard searches it.
        /// </summary>
        public CheckOutPageViewModel(DashboardShellViewModel dashboardShellViewModel,
            ISettingsService settingsService, IAccountService accountService,
            IEcommerceService ecommerceService, INavigationService navigationService,
            IUserInteractionService userInteractionService,
            IPaymentOverlayPopupPage popupPage) : base(navigationService, userInteractionService) {
            Title = "Checkout";
            PopupPage = popupPage;
            EcommerceService = ecommerceService;
            // Runs before SelectCard below, so the card chosen here is written after the basket's
            // reset and not before it.
            EcommerceService.Basket.ResetPaymentMethod();
            _accountService = accountService;
            Dashboard = dashboardShellViewModel;
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
            OnDisappearingCommand = new AnalyticsDelegateCommand(OnDisappearing);
            BuyOfferCommand = new AnalyticsDelegateCommand<Offer>(BuyOffer);
            Offers = settingsService.Offers;
            SavedCards = new List<CreditCardViewModel>(settingsService.SavedCards);
            AddCardCommand = new AnalyticsDelegateCommand(AddCard);
            RedeemVoucherCommand = new AnalyticsDelegateCommand(RedeemVoucher);
            CheckOutCommand = new AnalyticsDelegateCommand(CheckOut);
            CancelCommand = new AnalyticsDelegateCommand(Cancel);
            SelectCardCommand = new AnalyticsDelegateCommand<CreditCardViewModel>(SelectCard);
            // Picks the default card, else the first card. For example, with cards A (not default)
            // and B (default), B is selected. With only A, A is selected. With no cards,
            // SelectCard receives null and does nothing.
            SelectCard(SavedCards.FirstOrDefault(x => x.IsDefault) ?? SavedCards.FirstOrDefault());
            SelectPaymentMethodCommand =
                new AnalyticsDelegateCommand<PaymentMethod>(SelectPaymentMethod);
            // The card method is added first and passes true where the wallet entries pass false.
            // SelectedPaymentMethod is then taken as the first entry whose IsSelected is set.
            PaymentMethods.Add(new PaymentMethod(CardPaymentMethod,
                "resource://SymeNix.Assets.Svg.Icons.Payment.Card.svg", true, 1d));
            IsCardSelectionVisible = true;
            // A platform other than Android or iOS is offered only the card method.
            if (DeviceInfo.Platform == DevicePlatform.Android) {
                PaymentMethods.Add(new PaymentMethod(DigitalWalletPaymentMethod,
                    "resource://SymeNix.Assets.Svg.Icons.Payment.GooglePay.svg", false, 1d));
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS) {
                PaymentMethods.Add(new PaymentMethod(DigitalWalletPaymentMethod,
                    "resource://SymeNix.Assets.Svg.Icons.Payment.ApplePay.svg", false, 0.75));
            }

            SelectedPaymentMethod =
                PaymentMethods.FirstOrDefault(x => x.IsSelected)!;
            ((INotifyPropertyChanged) EcommerceService.Basket).PropertyChanged +=
                CheckOutPageViewModel_PropertyChanged;
        }

        /// <summary>
        /// Handles the "StripePaymentValidationFailed" message. Clearing the token makes
        /// FormIsValid demand a wallet card again.
        /// </summary>
        private void OnStripePaymentValidationFailed(PrismApplicationBase sender) {
            EcommerceService.Basket.StripeToken = String.Empty;
            UserInteractionService.ShowErrorMessagePopupAsync(
                "The selected payment method failed to validate. Please select another one and try again.");
        }

        /// <summary>
        /// Handles the "StripeTokenReceived" message. It stores the token and then runs CheckOut
        /// again, so the new session is created with the token in the basket.
        /// </summary>
        private void OnStripePaymentAuthorised(PrismApplicationBase sender, string token) {
            EcommerceService.Basket.StripeToken = token;
            CheckOut();
        }

        /// <summary>
        /// Collects at most one message and shows it only when one was set. Card checks apply only
        /// when the card method is chosen and AmountToPay is above zero. Every other case,
        /// including a card with nothing to pay, requires a Stripe token. For example, a card
        /// payment of 10 with Cvc "12" yields the three-digits message and returns false after the
        /// popup.
        /// </summary>
        private async Task<Boolean> FormIsValid() {
            String message = string.Empty;
            if (SelectedPaymentMethod.Name == CardPaymentMethod && EcommerceService.Basket.AmountToPay > 0) {
                if (EcommerceService.Basket?.SelectedCard == null) {
                    message = "You must first add a card for card payment to continue.";
                }
                else {
                    // A null Cvc gives a null Length, which is not 3, so it gets the same message
                    // as a short code.
                    if (EcommerceService.Basket.SelectedCard?.Cvc?.Length != 3) {
                        message = "You must enter the 3 digits on the back of your card to continue.";
                    }
                }
            }
            else {
                if (string.IsNullOrEmpty(EcommerceService.Basket.StripeToken)) {
                    message = "Please select a card saved in your digital wallet.";
                }
            }

            if (string.IsNullOrWhiteSpace(message)) {
                return true;
            }

            await UserInteractionService.ShowErrorMessagePopupAsync(message);
            return false;
        }

        public AnalyticsDelegateCommand CheckOutCommand { get; }

        /// <summary>
        /// CheckOut is async void, so failures inside the try are caught here and reported rather
        /// than thrown. The connectivity check comes first, then the progress dialog, which the
        /// using declaration disposes when the method ends.
        /// </summary>
        private async void CheckOut() {
            if (await UserInteractionService.WarnUserIfNoConnectivityAsync()) {
                return;
            }

            using var progressDialog =
                UserInteractionService.ShowProgressDialog("Processing order");
            try {
                // The session request runs inside Task.Run. For that reason, navigation in
                // PayWithVoucherOnlyAsync is posted back to the main thread.
                await Task.Run(async () => {
                    ApiResponseCheckoutSession response =
                        await EcommerceService.CreateCheckoutSession();
                    // A success needs a non-empty checkout URL to open the payment page.
                    if (response != null && response.IsSuccess == true &&
                        !String.IsNullOrEmpty(response.Result?.StripeCheckoutUrl)) {
                        progressDialog.Hide();
                        PaymentOverlayPopupPage popupPaymentWebpage =
                            new PaymentOverlayPopupPage(PopupPage,
                                response.Result.StripeCheckoutUrl);
                        // The handler is attached before the page is shown, so a later
                        // CheckoutCompleted change is observed.
                        popupPaymentWebpage.PropertyChanged += PaymentOverlayPopupPage_PropertyChanged;

                        // The Rg popup is pushed only when Chrome custom tabs are unavailable.
                        if (PopupPage.SupportsChromeCustomTabs()) {
                            //already shown using Chrome custom tabs
                            return;
                        }

                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(
                            popupPaymentWebpage);
                    }
                    else if (response?.IsSuccess == true && response.Result?.StripeCheckoutUrl == null) {
                        progressDialog.Hide();

                        await PayWithVoucherOnlyAsync(EcommerceService, UserInteractionService);
                    }
                    else {
                        progressDialog.Hide();
                        await UserInteractionService.ShowFailureMessagePopupAsync(
                            $"There was an error processing your order: {response?.ErrorMessage}.");
                    }
                });
            }
            catch (Exception e) {
                progressDialog.Hide();
                await UserInteractionService.ShowFailureMessagePopupAsync(
                    "There was an error processing your order.");
            }
        }

        /// <summary>
        /// Pays a basket that its voucher covers in full, then leaves the confirmation page alone
        /// on the stack, or shows why the server refused the payment.
        /// </summary>
        internal static async Task PayWithVoucherOnlyAsync(IEcommerceService ecommerceService,
            IUserInteractionService userInteractionService) {
            // Only status 200 counts as paid. Any other code, including another 2xx such as 204,
            // shows the failure popup with the reason phrase.
            HttpResponseMessage responseMessage =
                await ecommerceService.VoucherOnlyPayment();
            if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK) {
                // Navigation must happen on the main thread, and the caller may be running
                // inside Task.Run.
                MainThread.BeginInvokeOnMainThread(async () => {
                    // Passes true to CheckOutConfirmationPage, unlike the card path in
                    // PaymentOverlayPopupPage_PropertyChanged.
                    await Shell.Current.Navigation.PushAsync(
                        new CheckOutConfirmationPage(true));

                    // ToList takes a snapshot, because RemovePage changes NavigationStack during
                    // the loop. Every page that is not a CheckOutConfirmationPage is removed, so
                    // back navigation cannot return to checkout.
                    foreach (Page page in Shell.Current.Navigation.NavigationStack
                        .Where(x => x != null).ToList()) {
                        if (page.GetType() != typeof(CheckOutConfirmationPage)) {
                            Shell.Current.Navigation.RemovePage(page);
                        }
                    }
                });
            }
            else {
                await userInteractionService.ShowFailureMessagePopupAsync(
                    $"There was an error processing your order: {responseMessage.ReasonPhrase}.");
            }
        }

        /// <summary>
        /// Fires for any property change on the payment popup. It acts only when the sender is a
        /// PaymentOverlayPopupPage whose CheckoutCompleted is true.
        /// </summary>
        private void PaymentOverlayPopupPage_PropertyChanged(object sender,
            PropertyChangedEventArgs e) {
            if (sender is PaymentOverlayPopupPage popupPage) {
                if (popupPage.CheckoutCompleted == true) {
                    // Navigation is posted to the main thread, and the stack is trimmed the same
                    // way as in PayWithVoucherOnlyAsync.
                    MainThread.BeginInvokeOnMainThread(async () => {
                        await Shell.Current.Navigation.PushAsync(
                            new CheckOutConfirmationPage());

                        foreach (Page page in Shell.Current.Navigation.NavigationStack
                            .Where(x => x != null).ToList()) {
                            if (page.GetType() != typeof(CheckOutConfirmationPage)) {
                                Shell.Current.Navigation.RemovePage(page);
                            }
                        }
                    });
                }
            }
        }

        private void CheckOutPageViewModel_PropertyChanged(object sender,
            PropertyChangedEventArgs e) {
            // The property name is compared as a plain string, so renaming the basket property
            // would stop the scroll silently.
            if (e.PropertyName == "SelectedOffer") {
                InvokeScrollToTop();
            }
        }

        public AnalyticsDelegateCommand OnAppearingCommand {
            get => _onAppearingCommand;
            set {
                if (Equals(_onAppearingCommand, value)) {
                    return;
                }

                _onAppearingCommand = value;
                RaisePropertyChanged(nameof(OnAppearingCommand));
            }
        }

        /// <summary>
        /// Replaces the saved cards copied from settings with a list from the account service and
        /// selects the default again. The new list holds different instances, which is why
        /// SelectCard matches the old basket card by Id. The subscriptions here are removed in
        /// OnDisappearing, so Stripe messages reach this view model only between the two calls.
        /// </summary>
        public async void OnAppearing() {
            SavedCards = await _accountService.GetSavedCards();
            SelectCard(SavedCards.FirstOrDefault(x => x.IsDefault) ?? SavedCards.FirstOrDefault());
            Offers = await EcommerceService.GetOffers(true);
            MessagingCenter.Subscribe<PrismApplicationBase, string>(
                this, "StripeTokenReceived",
                OnStripePaymentAuthorised);
            MessagingCenter.Subscribe<PrismApplicationBase>(
                this, "StripePaymentValidationFailed",
                OnStripePaymentValidationFailed);
        }

        public AnalyticsDelegateCommand OnDisappearingCommand {
            get => _onDisappearingCommand;
            set {
                if (Equals(_onDisappearingCommand, value)) {
                    return;
                }

                _onDisappearingCommand = value;
                RaisePropertyChanged(nameof(OnDisappearingCommand));
            }
        }

        public void OnDisappearing() {
            MessagingCenter.Unsubscribe<PrismApplicationBase, string>(
                this, "StripeTokenReceived");
            MessagingCenter.Unsubscribe<PrismApplicationBase>(
                this, "StripePaymentValidationFailed");
        }

        public AnalyticsDelegateCommand<Offer> BuyOfferCommand {
            get => _buyOfferCommand;
            set {
                if (Equals(_buyOfferCommand, value)) {
                    return;
                }

                _buyOfferCommand = value;
                RaisePropertyChanged(nameof(BuyOfferCommand));
            }
        }

        /// <summary>
        /// Opens a popup for the offer that was tapped.
        /// </summary>
        private async void BuyOffer(Offer offer) {
            await PopupNavigation.Instance.PushAsync(new BuyOfferPopupPage(offer));
        }

        public AnalyticsDelegateCommand CancelCommand {
            get => _cancelCommand;
            set {
                if (Equals(_cancelCommand, value)) {
                    return;
                }

                _cancelCommand = value;
                RaisePropertyChanged(nameof(CancelCommand));
            }
        }

        /// <summary>
        /// Pops one page off the shell navigation stack.
        /// </summary>
        private async void Cancel() {
            await Shell.Current.Navigation.PopAsync();
        }

        public AnalyticsDelegateCommand AddCardCommand {
            get => _addCardCommand;
            set {
                if (Equals(_addCardCommand, value)) {
                    return;
                }

                _addCardCommand = value;
                RaisePropertyChanged(nameof(AddCardCommand));
            }
        }

        /// <summary>
        /// Opens the add-card page. OnAppearing is where SavedCards is reloaded from the account
        /// service.
        /// </summary>
        private async void AddCard() {
            await Shell.Current.Navigation.PushAsync(
                new DashboardPaymentDetailsAddCardPage());
        }

        public AnalyticsDelegateCommand<CreditCardViewModel> SelectCardCommand {
            get => _selectCardCommand;
            set {
                if (Equals(SelectCardCommand, value)) {
                    return;
                }

                _selectCardCommand = value;
                RaisePropertyChanged(nameof(SelectCardCommand));
            }
        }

        /// <summary>
        /// Ignores a null card or a null basket. It clears IsSelected on the saved card whose Id
        /// matches the basket's current card, stores the new card in the basket and flags it, then
        /// copies the list so the setter raises PropertyChanged. For example, with card 7 in the
        /// basket and card 9 tapped, 7 is cleared, 9 is stored and flagged, and the list is rebuilt
        /// with the same items. A NullReferenceException is reported to App Center Crashes instead
        /// of propagating.
        /// </summary>
        private void SelectCard(CreditCardViewModel cardToSelect) {
            try {
                if (cardToSelect != null && EcommerceService.Basket != null) {
                    if (EcommerceService.Basket.SelectedCard != null) {
                        CreditCardViewModel selectedCard =
                            SavedCards.FirstOrDefault(x =>
                                x.Id == EcommerceService.Basket.SelectedCard?.Id);
                        if (selectedCard != null) {
                            selectedCard.IsSelected = false;
                        }
                    }

                    EcommerceService.Basket.SelectedCard = cardToSelect;
                    EcommerceService.Basket.SelectedCard.IsSelected = true;
                    SavedCards = new List<CreditCardViewModel>(SavedCards);
                }
            }
            catch (NullReferenceException exception) {
                Crashes.TrackError(exception);
            }
        }

        public AnalyticsDelegateCommand<PaymentMethod> SelectPaymentMethodCommand {
            get;
        }

        /// <summary>
        /// Clears the flag on the entry with the current method's name, selects the new method and
        /// shows card selection only for the card method. The list is then copied so bindings
        /// redraw. For example, choosing the wallet method sets IsCardSelectionVisible to false.
        /// </summary>
        private void SelectPaymentMethod(PaymentMethod paymentMethod) {
            PaymentMethods.FirstOrDefault(x => x.Name == SelectedPaymentMethod.Name)!.IsSelected =
                false;
            SelectedPaymentMethod = paymentMethod;
            SelectedPaymentMethod.IsSelected = true;
            IsCardSelectionVisible = SelectedPaymentMethod.Name == CardPaymentMethod;
            PaymentMethods = new List<PaymentMethod>(PaymentMethods);
        }

        public String RedeemVoucherButtonText {
            get => _redeemVoucherButtonText;
            set {
                if (string.Equals(_redeemVoucherButtonText, value, StringComparison.Ordinal)) {
                    return;
                }

                _redeemVoucherButtonText = value;
                RaisePropertyChanged(nameof(RedeemVoucherButtonText));
            }
        }

        public String VoucherCode {
            get => _voucherCode;
            set {
                if (string.Equals(_voucherCode, value, StringComparison.Ordinal)) {
                    return;
                }

                _voucherCode = value;
                RaisePropertyChanged(nameof(VoucherCode));
            }
        }

        public AnalyticsDelegateCommand RedeemVoucherCommand { get; }

        public Boolean? IsVoucherValid {
            get => _isVoucherValid;
            set {
                if (Equals(IsVoucherValid, value)) {
                    return;
                }

                _isVoucherValid = value;
                RaisePropertyChanged(nameof(IsVoucherValid));
            }
        }

        public Boolean IsCardSelectionVisible {
            get => _isCardSelectionVisible;
            private set {
                if (_isCardSelectionVisible == value) {
                    return;
                }

                _isCardSelectionVisible = value;
                RaisePropertyChanged(nameof(IsCardSelectionVisible));
            }
        }

        /// <summary>
        /// The same command redeems or removes a voucher. When a voucher is already valid, the
        /// button reads "Remove", and pressing it resets the voucher state and the basket payment
        /// method instead of calling the server.
        /// </summary>
        private async void RedeemVoucher() {
            try {
                if (IsVoucherValid == true) {
                    IsVoucherValid = null;
                    RedeemVoucherButtonText = "Redeem";
                    EcommerceService.Basket.ResetPaymentMethod();
                    InvokeScrollToTop();
                    return;
                }

                // A null result means a connectivity or length check stopped it and has already
                // shown its message.
                ApiResponseVoucherCode response = await ValidateVoucherCodeAsync(VoucherCode,
                    EcommerceService, UserInteractionService);
                if (response == null) {
                    return;
                }

                // Bound properties and popups are updated on the main thread.
                MainThread.BeginInvokeOnMainThread(async () => {
                    if (response.IsSuccess == true) {
                        // The basket keeps the code and the amount from the server's result, and
                        // the button then switches to "Remove".
                        EcommerceService.Basket.VoucherCode = VoucherCode;
                        RedeemVoucherButtonText = "Remove";
                        EcommerceService.Basket.VoucherAmount = response.Result.Amount!.Value;
                        IsVoucherValid = true;
                        InvokeScrollToTop();
                    }
                    else {
                        // The rejection reason comes from the server's ErrorMessage.
                        IsVoucherValid = false;
                        await UserInteractionService.ShowErrorMessagePopupAsync(
                            response.ErrorMessage);
                    }
                });
            }
            catch (Exception exception) {
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
            }
        }

        /// <summary>
        /// Checks a gift card or voucher code: a connection first, then five characters, then the
        /// server. Null when a check stopped it, after its message; else the server's answer.
        /// </summary>
        internal static async Task<ApiResponseVoucherCode> ValidateVoucherCodeAsync(String code,
            IEcommerceService ecommerceService, IUserInteractionService userInteractionService) {
            // Checks run in a fixed order: connectivity, then length, then the server.
            if (await userInteractionService.WarnUserIfNoConnectivityAsync()) {
                return null;
            }

            // The length is counted as given, without trimming. "AB12" gets the message, " AB12"
            // passes as five characters, and a null code also gets the message.
            if (code?.Length != 5) {
                await userInteractionService.ShowErrorMessagePopupAsync(
                    "The gift card/voucher code must be 5 characters long");
                return null;
            }

            // Because of return await inside the using block, the progress dialog closes only
            // after the server call completes or throws.
            using (userInteractionService.ShowProgressDialog("Checking voucher")) {
                return await Task.Run(() => ecommerceService.ValidateVoucherCode(code));
            }
        }

        private void InvokeScrollToTop() {
            // The null-conditional call makes raising the event harmless when nothing has
            // subscribed.
            ScrollToTop?.Invoke(this, new EventArgs());
        }
    }
}
