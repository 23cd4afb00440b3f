/*
 * Code-behind for a Xamarin.Forms page that compiles its XAML and binds to a view model resolved
 * through Prism's container.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPaymentDetailsDisplayCardsPage : ContentPage
    {
        public DashboardPaymentDetailsDisplayCardsPage()
        {
            InitializeComponent();

            // The view model comes from the application-wide container instead of being
            // constructed here, so its registered dependencies are supplied.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardPaymentDetailsDisplayCardsPageViewModel>();
        }
    }
}
