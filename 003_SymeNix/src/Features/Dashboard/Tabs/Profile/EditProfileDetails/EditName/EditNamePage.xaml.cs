/*
 * Builds the edit-name page from its XAML and binds it to a view model resolved from Prism's
 * container.
 */
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails.EditName
{
    public partial class EditNamePage : ContentPage
    {
        public EditNamePage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the controls built from XAML inherit this binding
            // context.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<EditNamePageViewModel>();
        }
    }
}
