/*
 * Code-behind for a compiled XAML page that builds its UI and then binds it to a view model taken
 * from the Prism application's container.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using SymeNix.Features.Dashboard;
using SymeNix.Controls.Form;
using Prism;
using Prism.Ioc;
using SymeNix;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditPassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPasswordPage : ContentPage
    {
        public EditPasswordPage()
        {
            InitializeComponent();
            // Each page asks the application's shared container for its view model, so whether
            // this is a fresh or shared instance depends on how that type was registered.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<EditPasswordPageViewModel>();
        }
    }
}
