/*
 * Builds the dashboard home page from XAML and binds it to a view model from the container.
 */
using Prism.Ioc;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    public partial class DashboardHomePage : ContentPage
    {
        public DashboardHomePage()
        {
            InitializeComponent();
            // Uses the current Prism application's container, so the page can only be built once
            // that application exists.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardHomePageViewModel>();
        }
    }
}
