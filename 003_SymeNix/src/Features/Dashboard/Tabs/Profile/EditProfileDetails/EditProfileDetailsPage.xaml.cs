/*
 * Builds the page's XAML layout, then sets its binding context to a view model resolved from the
 * Prism container.
 */
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard.Tabs.Profile.EditProfileDetails
{
    public partial class EditProfileDetailsPage : ContentPage
    {
        public EditProfileDetailsPage()
        {
            InitializeComponent();
            // The view model comes from the app-wide container, so the container supplies its
            // dependencies.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<EditProfileDetailsPageViewModel>();
        }
    }
}
