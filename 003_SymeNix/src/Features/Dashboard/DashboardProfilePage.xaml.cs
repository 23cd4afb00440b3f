/*
 * Code-behind for a compiled XAML page that takes its view model from the Prism container and asks
 * the shell's view model to refresh the profile each time the page appears.
 */
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardProfilePage
    {
        public DashboardProfilePage()
        {
            InitializeComponent();
            // The view model is resolved from the Prism container, so that container supplies its
            // registered dependencies.
            BindingContext = PrismApplicationBase.Current.Container.Resolve<DashboardProfilePageViewModel>();
        }

        /// <summary>
        /// Nothing is refreshed when no shell is current or the shell's binding context isn't a
        /// DashboardShellViewModel.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            (Shell.Current?.BindingContext as DashboardShellViewModel)?.UpdateProfile();
        }
    }
}
