/*
 * Redeems a gift-card code. RedeemVoucherCommand runs RedeemVoucher, which checks the code with
 * the checkout page view model's static helper and stores the outcome in IsVoucherValid. On
 * success it fills the e-commerce service's shared basket and then calls the checkout's
 * voucher-only payment. Any exception on the way is shown to the user and logged.
 */
using System;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Features.Dashboard;
using SymeNix.Models;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;

namespace SymeNix.ViewModels
{
    /// <summary>
    /// Backs the Redeem Gift Card page: the code is checked as at checkout, then the card is
    /// redeemed through a voucher-only payment that tops the account up by the card's amount.
    /// </summary>
    public class RedeemVoucherViewModel : ViewModelBase
    {
        private readonly IEcommerceService _ecommerceService;
        private string _voucherCode;
        /// <summary>
        /// Null until a check has returned a response, then true or false, so "not checked yet"
        /// stays apart from "rejected".
        /// </summary>
        private bool? _isVoucherValid;

        public DashboardShellViewModel Dashboard { get; }

        public string VoucherCode
        {
            get => _voucherCode;
            set => SetProperty(ref _voucherCode, value);
        }

        public bool? IsVoucherValid
        {
            get => _isVoucherValid;
            set => SetProperty(ref _isVoucherValid, value);
        }

        public AnalyticsDelegateCommand RedeemVoucherCommand { get; }

        public RedeemVoucherViewModel(DashboardShellViewModel dashboardShellViewModel,
            IEcommerceService ecommerceService, INavigationService navigationService,
            IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Redeem Gift Card";
            Dashboard = dashboardShellViewModel;
            _ecommerceService = ecommerceService;
            RedeemVoucherCommand = new AnalyticsDelegateCommand(RedeemVoucher);
        }

        /// <summary>
        /// An async void method passes no exception back to its caller, so the catch below is the
        /// only place failures surface.
        /// </summary>
        private async void RedeemVoucher()
        {
            try
            {
                ApiResponseVoucherCode response = await CheckOutPageViewModel.ValidateVoucherCodeAsync(
                    VoucherCode, _ecommerceService, UserInteractionService);
                // A null response ends the flow here and leaves IsVoucherValid unchanged.
                if (response == null)
                {
                    return;
                }

                // Comparing with true turns a null IsSuccess into false instead of leaving the
                // flag null.
                IsVoucherValid = response.IsSuccess == true;
                if (IsVoucherValid == false)
                {
                    await UserInteractionService.ShowErrorMessagePopupAsync(response.ErrorMessage);
                    return;
                }

                // The card becomes a top-up of its own amount that it pays for in full.
                double amount = response.Result.Amount!.Value;
                // The payment call gets only the service and the user interaction service, so the
                // basket carries the amounts to it and must be filled first. Clearing
                // SelectedOffer keeps an offer chosen earlier out of this payment.
                _ecommerceService.Basket.SelectedOffer = null;
                _ecommerceService.Basket.TopUpAmount = amount;
                _ecommerceService.Basket.VoucherCode = VoucherCode;
                _ecommerceService.Basket.VoucherAmount = amount;
                await CheckOutPageViewModel.PayWithVoucherOnlyAsync(_ecommerceService, UserInteractionService);
            }
            catch (Exception exception)
            {
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
            }
        }
    }
}
