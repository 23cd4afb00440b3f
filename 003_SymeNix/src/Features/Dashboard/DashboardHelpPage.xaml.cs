/*
 * Code-behind for a Xamarin.Forms help page that loads its compiled XAML and gets its view model
 * from Prism's container.
 */
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardHelpPage : ContentPage
    {
        public DashboardHelpPage()
        {
            InitializeComponent();

            // This reads the container from the running Prism application, so the page must only
            // be constructed after that application has started.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<DashboardHelpPageViewModel>();
        }
    }
}
