/*
 * Shows a popup for one offer, with its view model resolved from the Prism container and given
 * that offer.
 */
using SymeNix.Models;
using Prism.Ioc;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    public partial class BuyOfferPopupPage : PopupPage
    {
        public BuyOfferPopupPage(Offer offer)
        {
            InitializeComponent();
            var vm = Prism.PrismApplicationBase.Current.Container.Resolve<BuyOfferPopupPageViewModel>();
            // The offer is set before binding, so the view's first binding pass already sees it.
            vm.SelectedOffer = offer;
            BindingContext = vm;
        }
    }
}
