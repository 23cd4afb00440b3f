/*
 * Builds the add-card page, resolving its view model from the Prism container and setting tab bar
 * visibility before binding it.
 */
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails
{
    public partial class DashboardPaymentDetailsAddCardPage : ContentPage
    {
        public DashboardPaymentDetailsAddCardPage(bool showTabBar = true)
        {
            InitializeComponent();

            var vm = PrismApplicationBase.Current.Container.Resolve<DashboardPaymentDetailsAddCardPageViewModel>();
            // Set before BindingContext is assigned, so bindings see the chosen value when first
            // evaluated.
            vm.TabBarIsVisible = showTabBar;
            BindingContext = vm;

        }
    }
}
