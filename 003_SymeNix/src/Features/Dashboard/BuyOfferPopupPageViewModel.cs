/*
 * Drives a confirmation popup for buying one offer. The dashboard profile's guest flag picks both
 * the prompt and the button label when the view model is built, and the same flag later decides
 * what Buy does. Buy closes every open popup first. A guest is then sent to the home page root.
 * Anyone else has the basket filled from SelectedOffer and is taken to the checkout page. The
 * caller must set SelectedOffer before Buy runs for a non-guest, because its Headline is read.
 */
using System.Linq;
using SymeNix.Commands;
using SymeNix.Models;
using SymeNix.Services.Account;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SymeNix.Extensions;

namespace SymeNix.Features.Dashboard
{
    public class BuyOfferPopupPageViewModel
    {
        private readonly IEcommerceService _ecommerceService;
        private readonly DashboardShellViewModel _dashboardViewModel;
        private readonly INavigationService _navigationService;

        public Offer SelectedOffer { get; set; }

        public BuyOfferPopupPageViewModel(DashboardShellViewModel dashboardViewModel,IEcommerceService ecommerceService, INavigationService navigationService)
        {
            _ecommerceService = ecommerceService;
            _dashboardViewModel = dashboardViewModel;
            _navigationService = navigationService;
            BuyCommand = new AnalyticsDelegateCommand(Buy);
            CancelCommand = new AnalyticsDelegateCommand(Cancel);

            // Both texts are plain auto-properties with no change notification, so they reflect
            // the guest flag only as it was at construction.
            DisplayText = dashboardViewModel.Profile.IsGuest ? "You need to sign up or login to buy offers" : "Get this offer?";
                
            BuyButtonText = dashboardViewModel.Profile.IsGuest ? "Sign up or login" : "Buy";

        }

        public AnalyticsDelegateCommand CancelCommand { get; set; }
        public string BuyButtonText { get; set; }
        public string DisplayText { get; set; }

        private async void Cancel()
        {
            await PopupNavigation.Instance.PopAllAsync();
        }
        public AnalyticsDelegateCommand BuyCommand { get; set; }

        private async void Buy()
        {
            // The popups are closed before any navigation so that the next page opens over the
            // underlying Shell page rather than beneath the popup.
            await PopupNavigation.Instance.PopAllAsync();
            if (_dashboardViewModel.Profile.IsGuest)
            {
                await _navigationService.NavigateToHomePageRoot();
            }
            else
            {
                _ecommerceService.Basket.SelectedOffer = SelectedOffer;
                _ecommerceService.Basket.Name = SelectedOffer.Headline;
                // This compares the type of the top page on the Shell stack, so a second
                // CheckOutPage is not pushed when one is already showing.
                var isOnPageAlready =
                    Shell.Current.Navigation.NavigationStack?.LastOrDefault()?.GetType() == typeof(CheckOutPage);
                if (!isOnPageAlready) await Shell.Current.GoToAsync($"CheckOutPage");
            }

        }


    }
}
