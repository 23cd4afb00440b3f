using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyAgeTakeVideoPage : ContentPage
    {
        public VerifyAgeTakeVideoPage()
        {
            InitializeComponent();

            // Inside the Shell the page is created by its route, so it takes its view model here;
            // navigation by name gives it one otherwise.
            if (Shell.Current != null)
            {
                Shell.SetTabBarIsVisible(this, false);
                BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<VerifyAgeTakeVideoPageViewModel>();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as VerifyAgeTakeVideoPageViewModel)?.SetCamera(Camera);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A video left from an earlier visit is dropped, so Continue waits for a new one.
            (BindingContext as VerifyAgeTakeVideoPageViewModel)?.DeletePreviousVideoIfExists();
            if (Shell.Current == null)
            {
                Camera.RaiseCaptureStarted();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Camera.RaiseCaptureStopped();
        }
    }
}
