/*
 * Resolves the page's view model from the Prism container, binds to it, sets the payment button's
 * amount from the basket total and hides the Shell tab bar. Each ScrollToTop event from the view
 * model refreshes that amount and scrolls back to the top.
 */
using SymeNix.Services;
using Prism.Ioc;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    public partial class CheckOutPage : ContentPage
    {
        private CheckOutPageViewModel _viewModel { get => _viewModelField; set { if (Object.Equals(_viewModelField, value)) return; _viewModelField = value; OnPropertyChanged(nameof(_viewModel)); } }
        private CheckOutPageViewModel _viewModelField;

        public CheckOutPage()
        {
            InitializeComponent();
            _viewModel = Prism.PrismApplicationBase.Current.Container.Resolve<CheckOutPageViewModel>();
            this.BindingContext = _viewModel;
            // Converts the total to hundredths with midpoint-to-even rounding: 12.345 becomes
            // 1234.5, then 1234.
            PaymentButton.Amount = (long)Math.Round(_viewModel.EcommerceService.Basket.AmountToPay * 100);
            _viewModel.ScrollToTop += ViewModel_ScrollToTop;
            Xamarin.Forms.Shell.SetTabBarIsVisible(this, false);
        }

        private async void ViewModel_ScrollToTop(object sender, EventArgs e)
        {
            PaymentButton.Amount = (long)Math.Round(_viewModel.EcommerceService.Basket.AmountToPay * 100);

            // On iOS, the scroll waits half a second first.
            if (Device.RuntimePlatform == Device.iOS)
                await Task.Delay(500);
            await ScrollViewContainer.ScrollToAsync(0, 0, true);
        }

    }
}
