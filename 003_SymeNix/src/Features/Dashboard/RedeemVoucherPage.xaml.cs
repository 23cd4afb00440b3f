/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout and gets its view model from
 * the Prism container.
 */
using SymeNix.ViewModels;
using Prism.Ioc;
using Prism;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    public partial class RedeemVoucherPage : ContentPage
    {
        public RedeemVoucherPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the bindings declared in the XAML all resolve
            // against this view model.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<RedeemVoucherViewModel>();
        }
    }
}
