/*
 * Drives the profile-photo step. Camera and microphone permissions are requested before capture
 * starts, and the shutter result is stored as the attempt's profile image before moving on to the
 * video step. If either permission is denied, an alert is shown and the page pops back one level
 * instead of starting the camera. Shell navigation is used when Shell is present, otherwise the
 * Prism navigation service.
 */
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Controls;
using SymeNix.Extensions;
using SymeNix.Features.AgeVerification.Services;
using SymeNix.Services.UserInteraction;

using Prism;

using System;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

using INavigationService = Prism.Navigation.INavigationService;

namespace SymeNix.Features.Home
{
    class VerifyAgeTakeProfilePhotoPageViewModel : ViewModelBase
    {
        private readonly IAgeVerificationService _ageVerificationService;

        private CameraView _camera;
        /// <summary>
        /// Guards RequestCameraPermissionsAndStartCaptureAsync so that a second call does nothing
        /// while the first is still awaiting the permission dialogs.
        /// </summary>
        private bool _isRequestingPermissions;

        public VerifyAgeTakeProfilePhotoPageViewModel(INavigationService navigationService, IAgeVerificationService ageVerificationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Profile Photo";

            ContinueCommand = new AnalyticsDelegateCommand(Continue);

            _ageVerificationService = ageVerificationService;
        }

        public void SetCamera(CameraView camera)
        {
            _camera = camera;

            _camera.MediaCaptured += Camera_MediaCaptured;
        }

        private async void Camera_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            // The raw capture data is cast straight to a byte array. The shared service keeps it
            // until the upload from the document-photo page.
            _ageVerificationService.AgeVerificationAttempt.ProfileImage = (byte[])e.Data;

            if (Shell.Current != null)
            {
                await Shell.Current.GoToAsync(nameof(VerifyAgeTakeVideoPage));
            }
            else
            {
                await NavigationService.AnalyticsNavigate(nameof(VerifyAgeTakeVideoPage));
            }
        }

        AnalyticsDelegateCommand _continueCommand;
        public AnalyticsDelegateCommand ContinueCommand
        {
            get { return _continueCommand; }
            set { SetProperty(ref _continueCommand, value); }
        }

        private void Continue()
        {
            _camera.Shutter();
        }

        public async Task RequestCameraPermissionsAndStartCaptureAsync()
        {
            if (_isRequestingPermissions) return;

            try
            {
                _isRequestingPermissions = true;

                var cameraRequest = await Permissions.RequestAsync<Permissions.Camera>();

                // Both permissions are requested one after the other, and both must come back
                // Granted to go on.
                var audioRequest = await Permissions.RequestAsync<Permissions.Microphone>();

                //Check if any of the permissions were denied and if so, quit this page and navigate back to
                // the instruction page with a prompt.
                if (cameraRequest != PermissionStatus.Granted || audioRequest != PermissionStatus.Granted)
                {
                    var message = "You have previously denied a permission request for microphone/camera access." +
                                  " In order to proceed, you must allow the Zaltedex app access to both the" +
                                  " microphone and camera.";

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        message += " This must be done via the Settings app on your iOS device.";
                    }

                    await App.Current.MainPage.DisplayAlert("Unable to proceed", message, "OK");

                    if (Shell.Current != null)
                    {
                        // Popping leaves this page without starting the camera, so no capture can
                        // happen here without both permissions.
                        await Shell.Current.Navigation.PopAsync();
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
                else
                {
                    _camera.RaiseCaptureStarted();
                }

                // The flag is reset on both the normal and the exception path, so a later call can
                // run again.
                _isRequestingPermissions = false;
            }
            catch (Exception exception)
            {
                _isRequestingPermissions = false;
                // An exception from either request, the alert or the pop ends up here and is shown
                // and logged instead of escaping.
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
            }
        }
    }
}
