using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyAgeTakeDocumentPhotoPage : ContentPage
    {
        public VerifyAgeTakeDocumentPhotoPage()
        {
            InitializeComponent();

            // Inside the Shell the page is created by its route, so it takes its view model here;
            // navigation by name gives it one otherwise.
            if (Shell.Current != null)
            {
                Shell.SetTabBarIsVisible(this, false);
                BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<VerifyAgeTakeDocumentPhotoPageViewModel>();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as VerifyAgeTakeDocumentPhotoPageViewModel)?.SetCamera(Camera);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The Shell starts the capture once it has navigated here.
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
