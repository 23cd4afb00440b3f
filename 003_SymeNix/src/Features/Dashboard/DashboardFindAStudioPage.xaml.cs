/*
 * Binds the page to a view model resolved from the app's container and animates the results into
 * view whenever the view model reports that SearchResults changed: both result elements fade in
 * while Results slides up from the page bottom.
 */
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardFindAStudioPage : ContentPage
    {
        private readonly DashboardFindAStudioPageViewModel _viewmodel;
        private readonly uint animationDuration = 500;
        public DashboardFindAStudioPage()
        {
            InitializeComponent();
            
            _viewmodel = App.Current.Container.Resolve<DashboardFindAStudioPageViewModel>();
            _viewmodel.PropertyChanged += DashboardFindAStudioPage_PropertyChanged;
            BindingContext = _viewmodel;

        }

        private void DashboardFindAStudioPage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DashboardFindAStudioPageViewModel.SearchResults))
            {
                // The event may be raised off the UI thread, and view properties must be changed
                // on the main thread.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    ResultsText.Opacity = 0;
                    Results.Opacity = 0;
                    // Offsets Results so its top starts at the page bottom, e.g. Height 800 and Y
                    // 300 give 500.
                    Results.TranslationY = Height - Results.Y;
                    var action1 = ResultsText.FadeTo(1, animationDuration, Easing.SinIn);
                    var action2 = Results.FadeTo(1, animationDuration, Easing.SinIn);
                    var action3 = Results.TranslateTo(0, 0, animationDuration, Easing.SinOut);
                    // All three animations run together, each lasting animationDuration (500 ms).
                    await Task.WhenAll(action1, action2, action3);
                });
            }
        }
    }
}
