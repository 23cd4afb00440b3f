/*
 * Drives the document-photo step, the last of the capture steps: the captured image is stored on
 * the shared attempt and, under Shell, the whole attempt is uploaded at once. The page hands in
 * its CameraView through SetCamera, which must happen before Continue or RestartCameraCapture
 * because both use the camera directly. On success the attempt is cleared, the profile is
 * refreshed and the stack is popped to root. Outside Shell the capture leads to the registration
 * terms page instead. Two popups can be opened from here, one listing ID types and one offering to
 * verify later.
 */
using System;
using System.Threading.Tasks;

using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Controls;
using SymeNix.Extensions;
using SymeNix.Features.AgeVerification.Services;
using SymeNix.Services.Account;
using SymeNix.Features.Register;
using SymeNix.Services.UserInteraction;

using Prism.Navigation;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SymeNix.Features.Home
{
    public class VerifyAgeTakeDocumentPhotoPageViewModel : ViewModelBase
    {
        private readonly IAgeVerificationService _ageVerificationService;
        private readonly IAccountService _accountService;

        private CameraView _camera;

        public VerifyAgeTakeDocumentPhotoPageViewModel(INavigationService navigationService,
                                                       IAgeVerificationService ageVerificationService,
                                                       IUserInteractionService userInteractionService,
                                                       IAccountService accountService) : base(navigationService, userInteractionService)
        {
            Title = "Document Photo";

            ContinueCommand = new AnalyticsDelegateCommand(Continue);
            VerifyLaterCommand = new AnalyticsDelegateCommand(VerifyLater);
            ShowIdTypesCommand = new AnalyticsDelegateCommand(ShowIdTypes);

            _ageVerificationService = ageVerificationService;
            _accountService = accountService;
        }

        public void SetCamera(CameraView camera)
        {
            _camera = camera;
            // These handlers are the only route from a finished or failed capture back into this
            // view model.
            _camera.MediaCaptured += Camera_MediaCaptured;
            _camera.MediaCaptureFailed += _camera_MediaCaptureFailed;
        }

        public void RestartCameraCapture()
        {
            // The verify-later popup calls this after it is dismissed, so the camera resumes once
            // the popup is gone.
            _camera.RaiseCaptureStarted();
        }

        private void _camera_MediaCaptureFailed(object sender, string e)
        {
            // The task is not awaited, so the handler returns while the error popup may still be
            // showing.
            UserInteractionService.ShowErrorMessagePopupAsync(e);
        }

        private async void Camera_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            // The image is stored before the connectivity check, so it stays on the attempt even
            // if the upload is skipped.
            _ageVerificationService.AgeVerificationAttempt.DocumentImage = (byte[])e.Data;

            if (Shell.Current != null)
            {
                // Verify here after document image is capture to check if there's connection
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                {
                    return;
                }
                // Capture is stopped only after the connectivity check passes, so with no
                // connection the camera keeps running.
                _camera.RaiseCaptureStopped();

                using (UserInteractionService.ShowProgressDialog("Uploading age verification"))
                {
                    // The upload runs on a worker thread, and everything that touches the UI is
                    // queued back to the main thread. The progress dialog is disposed when this
                    // task finishes, which can be before the queued main-thread work has run.
                    await Task.Run(async () =>
                    {
                        var response = await _ageVerificationService.CreateAgeVerificationAttempt();

                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (response.IsSuccess == true)
                            {
                                // The attempt is cleared only on success, so after a failure the
                                // captured images and video stay in place for another try.
                                _ageVerificationService.ClearAttempt();

                                await _accountService.UpdateProfileViewModel();

                                await Shell.Current.Navigation.PopToRootAsync();
                            }
                            else
                            {
                                await UserInteractionService.ShowFailureMessagePopupAsync("There was an error uploading your age verification.");
                            }
                        });
                    });
                }

            }
            else
            {
                await NavigationService.AnalyticsNavigate(nameof(RegisterTermsAndConditionsPage));
            }
        }


        AnalyticsDelegateCommand _verifyLaterCommand;
        public AnalyticsDelegateCommand VerifyLaterCommand
        {
            get { return _verifyLaterCommand; }
            set { SetProperty(ref _verifyLaterCommand, value); }
        }

        private async void VerifyLater()
        {
            // This view model is passed to the popup, matching the ParentViewModel type the
            // popup's view model holds, so the popup can call back into it.
            await PopupNavigation.Instance.PushAsync(new VerifyLaterPopupPage(this, false));
        }


        AnalyticsDelegateCommand _showIdTypesCommand;
        public AnalyticsDelegateCommand ShowIdTypesCommand
        {
            get { return _showIdTypesCommand; }
            set { SetProperty(ref _showIdTypesCommand, value); }
        }


        private async void ShowIdTypes()
        {
            await PopupNavigation.Instance.PushAsync(new TypesOfIdPopupPage());
        }


        AnalyticsDelegateCommand _continueCommand;
        public AnalyticsDelegateCommand ContinueCommand
        {
            get { return _continueCommand; }
            set { SetProperty(ref _continueCommand, value); }
        }

        private void Continue()
        {
            // Triggers a capture. The result arrives later through MediaCaptured, not from this
            // call.
            _camera.Shutter();
        }
    }
}
