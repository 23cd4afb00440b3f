/*
 * Builds a page from its compiled XAML markup, then binds it to a view model taken from the
 * running Prism application's container.
 */
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferAFriendTermsAndConditionsPage : ContentPage
    {
        public ReferAFriendTermsAndConditionsPage()
        {
            InitializeComponent();

            // Fetching the view model here means callers never supply one, so the page keeps a
            // parameterless constructor.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<ReferAFriendTermsAndConditionsPageViewModel>();
        }
    }
}
