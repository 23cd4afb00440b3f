/*
 * Code-behind for a checkout confirmation screen that gets its view model from the Prism
 * container, passes in the voucher-only flag, and hides the Shell tab bar.
 */
using SymeNix.Features.Dashboard.TopUp;
using Microsoft.AppCenter.Analytics;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    public partial class CheckOutConfirmationPage : ContentPage
    {
        public CheckOutConfirmationPage(bool isVoucherOnly = false)
        {
            InitializeComponent();
            var viewModel = PrismApplicationBase.Current.Container.Resolve<CheckOutConfirmationPageViewModel>();
            // Set before the binding context is assigned, so the bindings see this value when they
            // first evaluate.
            viewModel.IsVoucherOnly = isVoucherOnly;
            BindingContext = viewModel;
            Shell.SetTabBarIsVisible(this, false);
        }
    }
}
