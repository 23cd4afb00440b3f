/*
 * Swaps a live camera view for a still preview of the captured photo and back, driven by camera
 * and view-model events. The view model is resolved from the Prism container only when a Shell is
 * running, and assigning it hands it the camera control. The page asks for camera permission on
 * appearing and signals capture stopped on leaving.
 */
using SymeNix.Controls;
using System;
using Prism.Ioc;
using Prism;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SymeNix.Features.UpdateProfilePicture
{
    public partial class UpdateProfilePhotoPage : ContentPage
    {
        private UpdateProfilePhotoPageViewModel _viewModel;

        public UpdateProfilePhotoPage()
        {
            InitializeComponent();
            if (Shell.Current != null)
            {
                Shell.SetTabBarIsVisible(this, false);
                // Assigning BindingContext here runs OnBindingContextChanged, which sets
                // _viewModel before the subscription check below.
                BindingContext = PrismApplicationBase.Current.Container.Resolve<UpdateProfilePhotoPageViewModel>();
            }
            Camera.MediaCaptured += UpdateCameraPreview;
            // Without a Shell no view model is assigned, so reset events stay unsubscribed.
            if (_viewModel != null)
            {
                _viewModel.ResetCameraPreview += ResetCameraPreview;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _viewModel = BindingContext as UpdateProfilePhotoPageViewModel;
            _viewModel?.SetCamera(Camera);
        }

        public void UpdateCameraPreview(object sender, MediaCapturedEventArgs e)
        {
            Camera.IsVisible = false;
            CameraPreviewImage.Source = _viewModel.PreviewImage;
            CameraPreviewImage.IsVisible = true;
        }

        public void ResetCameraPreview(object sender, EventArgs e)
        {
            Camera.IsVisible = true;
            CameraPreviewImage.IsVisible = false;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Awaits a completed task when no view model is bound.
            await (_viewModel?.RequestCameraPermission() ?? System.Threading.Tasks.Task.CompletedTask);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Camera.RaiseCaptureStopped();
        }
    }
}
