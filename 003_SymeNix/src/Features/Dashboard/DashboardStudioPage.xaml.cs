/*
 * Resolves the dashboard page's view model from the Prism container, passes it the page's map and
 * an optional studio, then binds the page to it.
 */
using SymeNix.Models;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardStudioPage : ContentPage
    {
        private readonly DashboardStudioPageViewModel _viewmodel;

        public DashboardStudioPage(StudioSummary studio = null)
        {
            // Must run before the map is passed to the view model.
            InitializeComponent();

            _viewmodel = Prism.PrismApplicationBase.Current.Container.Resolve<DashboardStudioPageViewModel>();
            _viewmodel.FormsMap = map;
            // Null when no studio is given.
            _viewmodel.SelectedStudio = studio;

            BindingContext = _viewmodel;
        }
    }
}
