/*
 * Shows the result of a basket checkout: the amount credited or topped up, and its unit. The
 * constructor reads the basket once and fixes the amount and unit. On appearing, the profile is
 * refreshed, then Amount is published so the view shows it afterwards. IsVoucherOnly switches the
 * title and description texts, and dismissing returns the shell to its root page.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.Enumerations;
using SymeNix.Common.ViewModels;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.Ecommerce;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Forms;

#pragma warning disable CS4014 

namespace SymeNix.Features.Dashboard
{
    public class CheckOutConfirmationPageViewModel : ViewModelBase
    {
        private readonly BasketViewModel _basket;
        /// <summary>
        /// Nullable because both sources may lack a value; it is set once at construction, so later
        /// basket changes are not seen.
        /// </summary>
        private readonly double? _amount;
        private readonly IAccountService _accountService;

        private int _amountValue;

        public int Amount
        {
            get => _amountValue;
            set
            {
                if (_amountValue == value)
                {
                    return;
                }
                SetProperty(ref _amountValue, value);
            }
        }

        private string _unit;

        public string Unit
        {
            get => _unit;
            set
            {
                if (string.Equals(_unit, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetProperty(ref _unit, value);
            }
        }

        private bool _isVoucherOnly;

        public bool IsVoucherOnly
        {
            get
            {
                return _isVoucherOnly;
            }
            set
            {
                if (_isVoucherOnly == value)
                    return;
                _isVoucherOnly = value;
                // The two texts are computed from IsVoucherOnly, so their bindings refresh only
                // through these explicit notifications.
                OnPropertyChanged(nameof(ActionDescriptionText));
                OnPropertyChanged(nameof(TitleText));
                OnPropertyChanged();
            }
        }


        public string ActionDescriptionText => IsVoucherOnly ? "Your voucher has been redeemed successfully." : "Your order is being processed.";

        public string TitleText => IsVoucherOnly ? "Account credited with" : "Top-up by";

        public CheckOutConfirmationPageViewModel(INavigationService navigationService, IAccountService accountService, IUserInteractionService userInteractionService, IEcommerceService ecommerceService) : base(navigationService, userInteractionService)
        {
            Title = "Checkout Confirmation";

            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);

            DismissCommand = new AnalyticsDelegateCommand(Dismiss);

            _accountService = accountService;

            _basket = ecommerceService.Basket;

            // An offer checkout takes the offer's value, otherwise the top-up amount; an offer may
            // come without a value, which OnAppearing shows as 0.
            _amount = _basket.IsOfferCheckOut ? _basket.SelectedOffer.Value : _basket.TopUpAmount;

            // A plain top-up has no selected offer, and null never equals the Tanning value, so it
            // shows "Credits".
            Unit = _basket.SelectedOffer?.BalanceType == (long)BalanceType.Tanning ? "Minutes" : "Credits";
        }

        public AnalyticsDelegateCommand OnAppearingCommand { get; }

        public async void OnAppearing()
        {
            await _accountService.UpdateProfileViewModel();
            // Amount stays 0 until the profile refresh and this half-second pause finish.
            await Task.Delay(500);
            // The cast truncates toward zero, so 12.7 shows as 12, and a missing amount becomes 0.
            Amount = (int)_amount.GetValueOrDefault();
        }

        public AnalyticsDelegateCommand DismissCommand { get; }

        private async void Dismiss()
        {
            // The return to root is animated on every platform except Android.
            await Shell.Current.Navigation.PopToRootAsync(Device.RuntimePlatform != Device.Android);
        }
    }
}
