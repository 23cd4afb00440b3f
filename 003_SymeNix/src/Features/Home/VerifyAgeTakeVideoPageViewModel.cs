/*
 * Drives the video step. The user holds a button to record a clip of at most
 * MaxVideoDurationInSeconds, and the resulting file path becomes the attempt's video.
 * StartRecording presses the shutter, waits briefly and starts a one-second timer. OnTick counts
 * down on the main thread and calls StopRecording at zero or when a stop came in early, and
 * StopRecording presses the shutter again. Each new capture deletes the previous video file first,
 * and Continue moves on to the document-photo step only once a video path is set.
 */
using System;
using System.Threading.Tasks;
using System.Timers;

using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Controls;
using SymeNix.Extensions;
using SymeNix.Extensions.Types;
using SymeNix.Features.AgeVerification.Services;
using SymeNix.Features.Register.Services;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;

using INavigationService = Prism.Navigation.INavigationService;

using Timer = System.Threading.Timer;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SymeNix.Features.Home
{
    class VerifyAgeTakeVideoPageViewModel : ViewModelBase
    {
        private readonly IAgeVerificationService _ageVerificationService;
        private readonly IAccountService _accountService;

        private CameraView _camera;
        private Timer _timer;
        /// <summary>
        /// Set when a stop arrives before IsRecording is true, such as a release during the 200 ms
        /// wait in StartRecording. The next tick then performs the stop.
        /// </summary>
        private bool _stopRecordingRequested;

        private const int MaxVideoDurationInSeconds = 5;
        public VerifyAgeTakeVideoPageViewModel(IAgeVerificationService ageVerificationService,
                                               IRegistrationService registrationService,
                                               INavigationService navigationService,
                                               IAccountService accountService,
                                               IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Video";

            ContinueCommand = new AnalyticsDelegateCommand(Continue, CanContinue);
            StartRecordingCommand = new AnalyticsDelegateCommand(StartRecording, () => !IsRecording);
            StopRecordingCommand = new AnalyticsDelegateCommand(StopRecording);

            _ageVerificationService = ageVerificationService;
            _accountService = accountService;

            // A null or empty registration first name falls back to the account profile's first
            // name.
            Name = !string.IsNullOrEmpty(registrationService.RegistrationDetails.FirstName) ?
                   registrationService.RegistrationDetails.FirstName : _accountService.Profile.FirstName;
        }

        private bool CanContinue()
        {
            return _ageVerificationService.AgeVerificationAttempt.HasVideo;
        }

        public void DeletePreviousVideoIfExists()
        {
            if (_ageVerificationService.AgeVerificationAttempt.HasVideo)
            {
                _ageVerificationService.AgeVerificationAttempt.VideoPath.DeleteFile();

                // Clearing the path makes HasVideo false, so Continue reports it cannot execute
                // until a new capture arrives.
                _ageVerificationService.AgeVerificationAttempt.VideoPath = null;
            }
        }

        AnalyticsDelegateCommand _startRecordingCommand;
        public AnalyticsDelegateCommand StartRecordingCommand
        {
            get { return _startRecordingCommand; }
            set { SetProperty(ref _startRecordingCommand, value); }
        }

        private async void StartRecording()
        {
            FinishedRecording = false;
            // A stop left from a release after the countdown had ended belongs to no recording.
            _stopRecordingRequested = false;

            _camera.Shutter();

            // IsRecording and the countdown are set only after this delay, so for these 200 ms a
            // stop is treated as early and deferred to the first tick.
            await Task.Delay(200);

            Countdown = MaxVideoDurationInSeconds;

            IsRecording = true;

            // The first tick fires after one second, then every second. Countdown goes 5, 4, 3, 2,
            // 1, 0, so the recording stops about five seconds after it starts.
            _timer = new Timer(OnTick, null, 1000, 1000);
        }

        private void OnTick(object state)
        {
            // Ticks that arrive after a stop but before the timer is disposed do nothing.
            if (!IsRecording)
            {
                return;
            }

            // The timer calls back on a pool thread, so the countdown and the stop run on the main
            // thread, where the bound properties are updated.
            MainThread.BeginInvokeOnMainThread(() =>
             {
                 Countdown--;

                 if (Countdown == 0 || _stopRecordingRequested)
                 {
                     StopRecording();
                 }
             });
        }


        AnalyticsDelegateCommand _stopRecordingCommand;
        public AnalyticsDelegateCommand StopRecordingCommand
        {
            get { return _stopRecordingCommand; }
            set { SetProperty(ref _stopRecordingCommand, value); }
        }

        private void StopRecording()
        {
            if (!IsRecording)
            {
                // Not recording yet: the request is remembered, and OnTick stops the recording on
                // its next tick.
                _stopRecordingRequested = true;

                return;
            }

            IsRecording = false;
            _stopRecordingRequested = false;
            // Disposing the timer ends the ticks. The Shutter call after it ends the recording
            // that StartRecording began with its own Shutter call.
            _timer.Dispose();

            _camera.Shutter();

            RecordButtonText = "Record again (optional)";

            FinishedRecording = true;
        }


        AnalyticsDelegateCommand _continueCommand;
        public AnalyticsDelegateCommand ContinueCommand
        {
            get { return _continueCommand; }
            set { SetProperty(ref _continueCommand, value); }
        }

        private async void Continue()
        {
            if (_ageVerificationService.AgeVerificationAttempt.HasVideo)
            {
                if (Shell.Current != null)
                {
                    await Shell.Current.GoToAsync(nameof(VerifyAgeTakeDocumentPhotoPage));
                }
                else
                {
                    await NavigationService.AnalyticsNavigate(nameof(VerifyAgeTakeDocumentPhotoPage));
                }
            }
            else
            {
                await UserInteractionService.ShowErrorMessagePopupAsync("You must record a video before you can proceed!");
            }
        }

        public int Countdown
        {
            get => countdown;
            set => SetProperty(ref countdown, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public bool IsRecording
        {
            get => isRecording;
            set => SetProperty(ref isRecording, value);
        }

        private string recordButtonText = "Hold to record";
        public string RecordButtonText
        {
            get => recordButtonText;
            set => SetProperty(ref recordButtonText, value);
        }

        public bool FinishedRecording
        {
            get => finishedRecording;
            set => SetProperty(ref finishedRecording, value);
        }

        public void SetCamera(CameraView camera)
        {
            _camera = camera;

            _camera.MediaCaptured += _camera_MediaCaptured;
        }

        private void _camera_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            DeletePreviousVideoIfExists();

            // The capture data is taken as the video file's path in text form, not as bytes.
            _ageVerificationService.AgeVerificationAttempt.VideoPath = e.Data.ToString();

            // Continue's can-execute depends on HasVideo, so it is re-evaluated now that a path is
            // set.
            ContinueCommand.RaiseCanExecuteChanged();
        }


        private int countdown;
        private string name;
        private bool isRecording;
        private bool finishedRecording;
    }
}
