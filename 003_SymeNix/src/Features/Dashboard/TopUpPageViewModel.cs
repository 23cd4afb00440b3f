/*
 * The view model behind a top-up screen: it loads offers and saved cards, lets the user build a
 * whole-pound top-up amount through increase, decrease, add and reset commands, and hands that
 * amount to checkout. Each public command is created once in the constructor and bound to a
 * private handler. Amount is the one piece of state the amount commands share, and Next reads it
 * to fill the ecommerce service's basket before navigating to the checkout page.
 */
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    public class TopUpPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Defaults to 30 minutes and is exposed through ImageCacheDuration, which raises change
        /// notification when replaced.
        /// </summary>
        private TimeSpan _imageCacheDuration = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Upper bound checked by IncreaseAmount and SetAmount, so those commands never raise
        /// Amount above 99.
        /// </summary>
        private const int MaxAmount = 99;
        private IEcommerceService _ecommerceService;
        private readonly IAccountService _accountService;
        private DashboardShellViewModel _dashboardShellViewModel;
        private IEnumerable<CreditCardViewModel> _savedCards;
        private int _amount;
        private AnalyticsDelegateCommand _getOffersCommand;
        private AnalyticsDelegateCommand<Offer> _buyOfferCommand;
        private AnalyticsDelegateCommand _cancelCommand;
        private AnalyticsDelegateCommand _nextCommand;
        private AnalyticsDelegateCommand _increaseAmountCommand;
        private AnalyticsDelegateCommand _decreaseAmountCommand;
        private AnalyticsDelegateCommand<string> _setAmountCommand;
        private AnalyticsDelegateCommand _resetAmountCommand;

        public IEcommerceService EcommerceService
        {
            get => _ecommerceService;
            set => SetProperty(ref _ecommerceService, value);
        }

        public DashboardShellViewModel Dashboard
        {
            get => _dashboardShellViewModel;
            set => SetProperty(ref _dashboardShellViewModel, value);
        }

        public IEnumerable<CreditCardViewModel> SavedCards
        {
            get => _savedCards;
            set => SetProperty(ref _savedCards, value);
        }

        public TimeSpan ImageCacheDuration
        {
            get => _imageCacheDuration;
            set => SetProperty(ref _imageCacheDuration, value);
        }

        /// <summary>
        /// Changes go through SetProperty so bound views refresh, and every amount command writes
        /// this value.
        /// </summary>
        public int Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public TopUpPageViewModel(
            DashboardShellViewModel dashboardShellViewModel,
            ISettingsService settingsService,
            IEcommerceService ecommerceService,
            IAccountService accountService,
            INavigationService navigationService,
            IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Top Up";

            EcommerceService = ecommerceService;
            _accountService = accountService;
            Dashboard = dashboardShellViewModel;

            GetOffersCommand = new AnalyticsDelegateCommand(GetOffers);
            BuyOfferCommand = new AnalyticsDelegateCommand<Offer>(BuyOffer);
            IncreaseAmountCommand = new AnalyticsDelegateCommand(IncreaseAmount);
            DecreaseAmountCommand = new AnalyticsDelegateCommand(DecreaseAmount);
            SetAmountCommand = new AnalyticsDelegateCommand<string>(SetAmount);
            ResetAmountCommand = new AnalyticsDelegateCommand(ResetAmount);
            NextCommand = new AnalyticsDelegateCommand(Next);
            CancelCommand = new AnalyticsDelegateCommand(Cancel);
        }

        #region Get Offers

        public AnalyticsDelegateCommand GetOffersCommand
        {
            get => _getOffersCommand;
            set => SetProperty(ref _getOffersCommand, value);
        }

        /// <summary>
        /// The two awaits run in sequence, so SavedCards is replaced only after the offers request
        /// has finished. The method is async void, so the command that calls it does not wait for
        /// either request.
        /// </summary>
        public async void GetOffers()
        {
            await EcommerceService.GetOffers(false);

            SavedCards = await _accountService.GetSavedCards();
        }

        #endregion Get Offers

        #region Buy Offer

        public AnalyticsDelegateCommand<Offer> BuyOfferCommand
        {
            get => _buyOfferCommand;
            set => SetProperty(ref _buyOfferCommand, value);
        }

        /// <summary>
        /// Shows the chosen offer in an animated popup instead of changing the basket here.
        /// </summary>
        private async void BuyOffer(Offer offer)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new BuyOfferPopupPage(offer), true);
        }


        #endregion Buy Offer

        #region Cancel

        public AnalyticsDelegateCommand CancelCommand
        {
            get => _cancelCommand;
            set => SetProperty(ref _cancelCommand, value);
        }

        /// <summary>
        /// Pops the current page, animating the transition only when the runtime platform is
        /// Android.
        /// </summary>
        private async void Cancel()
        {
            await Shell.Current.Navigation.PopAsync(Device.RuntimePlatform is "Android");
        }

        #endregion Cancel

        #region Next

        public AnalyticsDelegateCommand NextCommand
        {
            get => _nextCommand;
            set => SetProperty(ref _nextCommand, value);
        }

        /// <summary>
        /// A zero amount shows an error popup and leaves the page as it is. Any other amount is
        /// written to the shared basket and the app navigates to checkout.
        /// </summary>
        private async void Next()
        {
            if (Amount == 0)
            {
                await UserInteractionService.ShowErrorMessagePopupAsync("You must select a top-up amount before you continue.");
            }
            else
            {
                // The basket lives on the shared ecommerce service, so the voucher and selected
                // offer are cleared to stop values from an earlier offer purchase reaching
                // checkout alongside this top-up.
                EcommerceService.Basket.VoucherAmount = 0;
                EcommerceService.Basket.SelectedOffer = null;
                EcommerceService.Basket.TopUpAmount = Amount;
                // Uses the amount in the display name, so an amount of 25 gives "Topup £25".
                EcommerceService.Basket.Name = $"Topup £{Amount}";

                await Shell.Current.GoToAsync("CheckOutPage");
            }
        }

        #endregion Next

        #region Amount

        #region Increase Amount

        public AnalyticsDelegateCommand IncreaseAmountCommand
        {
            get => _increaseAmountCommand;
            set => SetProperty(ref _increaseAmountCommand, value);
        }

        /// <summary>
        /// Adds one only while below MaxAmount, so 98 becomes 99 and 99 stays 99.
        /// </summary>
        private void IncreaseAmount()
        {
            if (Amount < MaxAmount)
            {
                Amount += 1;
            }
        }

        #endregion Increase Amount

        #region Decrease Amount

        public AnalyticsDelegateCommand DecreaseAmountCommand
        {
            get => _decreaseAmountCommand;
            set => SetProperty(ref _decreaseAmountCommand, value);
        }

        /// <summary>
        /// Subtracts one only while positive, so 1 becomes 0 and 0 stays 0.
        /// </summary>
        private void DecreaseAmount()
        {
            if (Amount > 0)
            {
                Amount -= 1;
            }
        }

        #endregion Decrease Amount

        #region Set Amount

        public AnalyticsDelegateCommand<string> SetAmountCommand
        {
            get => _setAmountCommand;
            set => SetProperty(ref _setAmountCommand, value);
        }

        /// <summary>
        /// Adds the parsed value to the current amount instead of replacing it, capping the total
        /// at MaxAmount. With Amount 10 and "20", preValue is 30 and Amount becomes 30. With Amount
        /// 90 and "20", preValue is 110, so Amount becomes 99. A string that does not parse leaves
        /// Amount unchanged.
        /// </summary>
        private void SetAmount(string amount)
        {
            if (Int32.TryParse(amount, out int val))
            {
                int preValue = Amount + val;

                if (preValue >= MaxAmount)
                {
                    Amount = MaxAmount;
                }
                else
                {
                    Amount = preValue;
                }
            }
        }

        #endregion Set Amount

        #region Reset Amount

        public AnalyticsDelegateCommand ResetAmountCommand
        {
            get => _resetAmountCommand;
            set => SetProperty(ref _resetAmountCommand, value);
        }

        /// <summary>
        /// Sets the amount back to zero, so Next will show its error until a new amount is chosen.
        /// </summary>
        private void ResetAmount()
        {
            Amount = 0;
        }

        #endregion Reset Amount

        #endregion Amount
    }
}
