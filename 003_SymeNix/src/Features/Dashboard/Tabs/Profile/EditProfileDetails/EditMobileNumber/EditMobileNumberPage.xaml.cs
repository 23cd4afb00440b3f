/*
 * Code-behind for a compiled XAML page that builds its view and then takes its view model from the
 * Prism application's dependency container.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Ioc;
using Xamarin.CommunityToolkit.Behaviors;
using Prism;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditMobileNumber
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditMobileNumberPage : ContentPage
    {
        public EditMobileNumberPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so this resolved view model replaces any binding
            // context the markup set.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<EditMobileNumberPageViewModel>();
        }
    }
}
