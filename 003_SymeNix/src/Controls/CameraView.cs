/*
 * Defines a cross-platform camera control and its option types. The view holds bindable options
 * for the camera, photo or video mode, and the preview aspect. Shutter, RaiseCaptureStarted and
 * RaiseCaptureStopped fire the request events for a platform renderer. The renderer answers
 * through RaiseMediaCaptured or RaiseMediaCaptureFailed, which fire the result events.
 */
using System;
using Xamarin.Forms;

namespace SymeNix.Controls
{
    public enum CameraOptions
    {
        /// <summary>
        /// The Android renderer opens camera id 0 for both Default and Back, and id 1 only for
        /// Front.
        /// </summary>
        Default,
        Front,
        Back
    }

    public enum CameraCaptureOptions
    {
        Photo,
        Video
    }

    public class MediaCapturedEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the payload unchanged; handlers tell photo from video by testing for byte[] or
        /// string.
        /// </summary>
        public MediaCapturedEventArgs(object data)
        {
            Data = data;
        }

        /// <summary>The photo's bytes, or the path of the recorded video file.</summary>
        public object Data { get; }
    }

    /// <summary>
    /// A camera preview. The platform's camera listens to the capture requests (ShutterClicked,
    /// CaptureStarted, CaptureStopped) and reports back through RaiseMediaCaptured and
    /// RaiseMediaCaptureFailed.
    /// </summary>
    public class CameraView : View
    {
        public static readonly BindableProperty CameraOptionsProperty =
            BindableProperty.Create(nameof(CameraOptions), typeof(CameraOptions), typeof(CameraView), CameraOptions.Default);

        /// <summary>
        /// The Android renderer reads the camera choice when capture starts and the mode at each
        /// shutter press, so changing cameras takes effect only after a stop and a start.
        /// </summary>
        public static readonly BindableProperty CaptureOptionsProperty =
            BindableProperty.Create(nameof(CaptureOptions), typeof(CameraCaptureOptions), typeof(CameraView), CameraCaptureOptions.Photo);

        public static readonly BindableProperty PreviewAspectProperty =
            BindableProperty.Create(nameof(PreviewAspect), typeof(Aspect), typeof(CameraView), Aspect.AspectFit);

        public CameraOptions CameraOptions
        {
            get => (CameraOptions)GetValue(CameraOptionsProperty);
            set => SetValue(CameraOptionsProperty, value);
        }

        public CameraCaptureOptions CaptureOptions
        {
            get => (CameraCaptureOptions)GetValue(CaptureOptionsProperty);
            set => SetValue(CaptureOptionsProperty, value);
        }

        public Aspect PreviewAspect
        {
            get => (Aspect)GetValue(PreviewAspectProperty);
            set => SetValue(PreviewAspectProperty, value);
        }

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        /// <summary>
        /// Carries a plain message; the Android renderer raises it when the shutter is pressed
        /// before capture has started.
        /// </summary>
        public event EventHandler<string> MediaCaptureFailed;

        public event EventHandler ShutterClicked;

        public event EventHandler CaptureStarted;

        public event EventHandler CaptureStopped;

        /// <summary>Takes a photo; for video, starts or stops the recording.</summary>
        public void Shutter() => ShutterClicked?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The null-conditional invoke skips events with no subscriber, so calling these before a
        /// renderer attaches does nothing.
        /// </summary>
        public void RaiseCaptureStarted() => CaptureStarted?.Invoke(this, EventArgs.Empty);

        public void RaiseCaptureStopped() => CaptureStopped?.Invoke(this, EventArgs.Empty);

        public void RaiseMediaCaptured(MediaCapturedEventArgs args) => MediaCaptured?.Invoke(this, args);

        public void RaiseMediaCaptureFailed(string message) => MediaCaptureFailed?.Invoke(this, message);
    }
}
