/*
 * Drives a profile-photo screen: the view hands over its camera, one button toggles between taking
 * and retaking a shot, and a continue command uploads the captured bytes through the account
 * service. The camera's capture event fills UpdatedProfilePic and the preview image, while
 * PictureTaken and the button text track the toggle state. SetCamera has to run before the button
 * or the permission request is used, because both call into the stored camera. A granted camera
 * permission starts the preview, and a successful upload pops the page and shows a confirmation.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Controls;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SymeNix.Features.UpdateProfilePicture
{
    internal class UpdateProfilePhotoPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by SetCamera; Clicked and RequestCameraPermission dereference it, so it must be
        /// assigned first.
        /// </summary>
        private CameraView _camera;

        private bool _pictureTaken;

        /// <summary>
        /// Raw image bytes from the last capture, and the payload Continue uploads; null after a
        /// retake.
        /// </summary>
        private byte[] _updatedProfilePic;

        private AnalyticsDelegateCommand _clickedCommand;

        private AnalyticsDelegateCommand _continueCommand;

        public bool PictureTaken
        {
            get => _pictureTaken;

            set
            {
                if (_pictureTaken == value) return;
                _pictureTaken = value;
                RaisePropertyChanged(nameof(PictureTaken));
            }
        }

        public byte[] UpdatedProfilePic
        {
            get => _updatedProfilePic;

            set
            {
                // Arrays compare by reference here, so a new array with the same bytes still
                // raises the change notification.
                if (Equals(UpdatedProfilePic, value)) return;
                _updatedProfilePic = value;
                RaisePropertyChanged(nameof(UpdatedProfilePic));
            }
        }

        public string TakePhotoText
        {
            get => _takePhotoText;

            set
            {
                // Ordinal comparison so that only a literal text change (e.g. "Take Photo" to
                // "Retake Photo") notifies the binding.
                if (string.Equals(_takePhotoText, value, StringComparison.Ordinal)) return;
                _takePhotoText = value;
                RaisePropertyChanged(nameof(TakePhotoText));
            }
        }

        public ImageSource PreviewImage { get; private set; }

        private readonly IAccountService _accountService;

        private bool _isRequestingPermissions;

        private string _takePhotoText = "Take Photo";

        public UpdateProfilePhotoPageViewModel(INavigationService navigationService, IUserInteractionService userInteractionService, IAccountService accountService)
            : base(navigationService, userInteractionService)
        {
            _accountService = accountService;

            Title = "Profile Photo";
            ClickedCommand = new AnalyticsDelegateCommand(Clicked);
            // Continue does nothing until a shot is taken and has arrived; the predicate is
            // re-read on each click.
            ContinueCommand = new AnalyticsDelegateCommand(Continue, () => PictureTaken && UpdatedProfilePic != null);

        }

        /// <summary>
        /// Subscribes to both capture outcomes on the given camera; calling it again with another
        /// camera leaves the old subscriptions in place.
        /// </summary>
        public void SetCamera(CameraView camera)
        {
            _camera = camera;
            _camera.MediaCaptured += Camera_MediaCaptured;
            _camera.MediaCaptureFailed += _camera_MediaCaptureFailed;
        }

        /// <summary>
        /// The failure text from the camera is shown as-is; the returned task is not awaited, so
        /// this handler returns before the popup closes.
        /// </summary>
        private void _camera_MediaCaptureFailed(object sender, string e)
        {
            UserInteractionService.ShowErrorMessagePopupAsync(e);

        }

        /// <summary>
        /// The event's Data is cast straight to a byte array, so a capture must deliver bytes for
        /// this handler to succeed.
        /// </summary>
        private void Camera_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            UpdatedProfilePic = (byte[])e.Data;

            // The factory builds a fresh MemoryStream over UpdatedProfilePic each time the image
            // source is loaded, so repeated loads do not share a consumed stream.
            PreviewImage = ImageSource.FromStream(() => new MemoryStream(UpdatedProfilePic));
        }

        public AnalyticsDelegateCommand ClickedCommand
        {
            get => _clickedCommand;

            set
            {
                if (Equals(_clickedCommand, value)) return;
                _clickedCommand = value;
                RaisePropertyChanged(nameof(ClickedCommand));
            }
        }

        public event EventHandler ResetCameraPreview;

        /// <summary>
        /// One button, two roles chosen by PictureTaken: false fires the shutter, true restarts the
        /// preview for a retake.
        /// </summary>
        private void Clicked()
        {
            if (!PictureTaken)
            {
                _camera.Shutter();

                // Set right after Shutter, before MediaCaptured fires; Continue also waits for
                // UpdatedProfilePic, which a retake clears.
                PictureTaken = true;
                TakePhotoText = "Retake Photo";
            }
            else
            {
                // Retake path: the preview is restarted, the old bytes dropped so Continue's
                // predicate fails again, and listeners told to reset their preview.
                _camera.RaiseCaptureStarted();
                
                UpdatedProfilePic = null;
                PictureTaken = false;
                TakePhotoText = "Take Photo";
                ResetCameraPreview.Invoke(this, EventArgs.Empty);
            }
        }

        public async Task RequestCameraPermission()
        {
            // Blocks overlapping requests, e.g. when the page appears twice before the first
            // prompt is answered.
            if (_isRequestingPermissions) return;

            try
            {
                _isRequestingPermissions = true;

                PermissionStatus perms = await Permissions.RequestAsync<Permissions.Camera>();
                if (perms != PermissionStatus.Granted)
                {
                    // A denial on iOS shows an alert and leaves the page; on other platforms a
                    // denial leaves the page open without starting the preview.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Application.Current.MainPage.DisplayAlert("Unable to proceed", "You have previously denied a permission request for camera access. In order to proceed, you must allow the Zaltedex app access to both the microphone and camera. This must be done via the Settings app on your iOS device.", "OK");
                        await Shell.Current.Navigation.PopAsync();
                    }
                }
                else _camera.RaiseCaptureStarted();


                // Cleared here on the normal path and in the catch block, so a later call can
                // prompt again after either outcome.
                _isRequestingPermissions = false;
            }
            catch (Exception ex)
            {
                _isRequestingPermissions = false;
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);

            }

        }

        public AnalyticsDelegateCommand ContinueCommand
        {
            get => _continueCommand;

            set
            {
                if (Equals(_continueCommand, value)) return;
                _continueCommand = value;
                RaisePropertyChanged(nameof(ContinueCommand));
            }
        }

        /// <summary>
        /// Async void command handler, so the surrounding try/catch is what reports upload or
        /// navigation failures to the user.
        /// </summary>
        private async void Continue()
        {
            try
            {
                // First check connection
                var noConnectionToContinue = await UserInteractionService.WarnUserIfNoConnectivityAsync();
                if (noConnectionToContinue) return;

                // The dialog is disposed when the background upload task finishes, after Hide has
                // already been called on either branch.
                using (var progressDialog = UserInteractionService.ShowProgressDialog(string.Format($"Uploading your picture...")))
                {
                    // Upload the picture in the background
                    await Task.Run(async () =>
                    {
                        // Upload the new profile picture
                        var saveSessionResult = await _accountService.UpdateProfilePicture(UpdatedProfilePic);

                        // If the upload succeeded, navigate back and confirm
                        if (saveSessionResult.IsSuccess == true)
                        {
                            // Dismiss progress
                            progressDialog.Hide();

                                // Navigation and the confirmation popup are posted to the main
                                // thread because this code runs inside Task.Run; the post is not
                                // awaited, so the using block can end first.
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Shell.Current.Navigation.PopAsync();
                                    await UserInteractionService.ShowInformationMessagePopupAsync(
                                            "Picture Updated!\n\nThanks!\n\n😎");
                                            
                                });
                            
                        }
                    // There was an error uploading the picture
                        else
                        {
                            // Dismiss progress
                            progressDialog.Hide();
                    
                            // Show upload failure to user
                            await UserInteractionService.ShowFailureMessagePopupAsync(
                                "There was an error uploading your picture.");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the connectivity check, the dialog and the awaited upload
                // task alike.
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
            }


        }
    }
}
