/*
 * A Xamarin.Forms page that builds its XAML-defined controls, then gets its view model from the
 * running Prism app's container and binds to it.
 */
using Prism.Ioc;
using SymeNix.Features.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferAFriendMobileNumberPage : ContentPage
    {
        public ReferAFriendMobileNumberPage() {
            InitializeComponent();
            
            // Set after InitializeComponent so the XAML bindings resolve against this view model
            // once the controls exist.
            BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<ReferAFriendMobileNumberPageViewModel>();
        }
    }
}
