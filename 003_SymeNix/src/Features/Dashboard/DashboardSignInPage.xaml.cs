/*
 * Builds the dashboard sign-in page from its compiled XAML and binds it to a view model taken from
 * the Prism application's container.
 */
using SymeNix.Constants;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardSignInPage : ContentPage
    {
        public DashboardSignInPage()
        {
            InitializeComponent();
            // Resolving through the container lets it build the view model and inject its
            // registered dependencies.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardSignInPageViewModel>();
        }
    }
}
