/*
 * Code-behind that resolves its view model from the Prism container, binds it to the page, and
 * refreshes push-notification state each time the page appears.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardCommunicationPreferencesPage : ContentPage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this instance exists before
        /// binding.
        /// </summary>
        readonly DashboardCommunicationPreferencesPageViewModel _viewModel = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardCommunicationPreferencesPageViewModel>();
        public DashboardCommunicationPreferencesPage()
        {
            InitializeComponent();

            BindingContext = _viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the state is re-read on each return to the page.
            await _viewModel?.UpdateArePushNotificationsEnabledAsync();
        }
    }
}
