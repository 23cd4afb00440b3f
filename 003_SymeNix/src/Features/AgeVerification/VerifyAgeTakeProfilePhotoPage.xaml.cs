/*
 * Shows a camera preview for taking the age-verification profile photo, with the view model
 * driving the capture: it receives the camera control whenever the binding context changes, starts
 * capture when the page appears, and the camera is told capture stopped when it disappears.
 */
using SymeNix.Features.Home;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.AgeVerification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyAgeTakeProfilePhotoPage : ContentPage
    {
        public VerifyAgeTakeProfilePhotoPage()
        {
            InitializeComponent();

            if (Shell.Current != null)
            {
                Shell.SetTabBarIsVisible(this, false);
                // Assigning BindingContext runs OnBindingContextChanged, which hands the Camera
                // control to this view model.
                BindingContext = Prism.PrismApplicationBase.Current.Container.Resolve<VerifyAgeTakeProfilePhotoPageViewModel>();
            }

            // Loaded from an embedded assembly resource by its manifest name.
            CameraOverlay.Source = ImageSource.FromResource("SymeNix.Assets.Images.Profile.profile_outline.png");
        }

        VerifyAgeTakeProfilePhotoPageViewModel _viewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _viewModel = BindingContext as VerifyAgeTakeProfilePhotoPageViewModel;
            _viewModel?.SetCamera(Camera);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _viewModel.RequestCameraPermissionsAndStartCaptureAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the capture started in OnAppearing.
            Camera.RaiseCaptureStopped();
        }
    }
}
