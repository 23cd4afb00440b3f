/*
 * Builds this compiled XAML page, then binds it to a view model supplied by the Prism
 * application's dependency container.
 */
using Prism.Ioc;
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditEmailAddress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditEmailAddressPage : ContentPage
    {
        public EditEmailAddressPage()
        {
            InitializeComponent();

            // Assigned after InitializeComponent, so the XAML-declared bindings then resolve
            // against the container-built view model.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<EditEmailAddressPageViewModel>();
        }
    }
}
