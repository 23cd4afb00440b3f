/*
 * Builds the top-up page from its XAML, binds it to a view model taken from the app's Prism
 * container, and hides the Shell tab bar while it shows.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    public partial class TopUpPage : ContentPage
    {
        public TopUpPage()
        {
            InitializeComponent();
            BindingContext = App.Current.Container.Resolve<TopUpPageViewModel>();
            Shell.SetTabBarIsVisible(this, false);
        }
    }
}
