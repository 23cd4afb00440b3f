/*
 * Drives the Android camera for a CameraView by subscribing to its three request events.
 * CaptureStarted opens the camera and starts the preview. CaptureStopped releases the recorder and
 * the camera. ShutterClicked either takes a photo or toggles a video recording. Results go back
 * through the view's RaiseMediaCaptured, carrying photo bytes or the video file path. A non-null
 * camera or recorder field marks that stage as running.
 */
using System;
using System.IO;
using Android.Content;
using Android.Hardware;
using Android.Media;
using SymeNix.Controls;
using SymeNix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CameraView), typeof(CameraViewRenderer))]

namespace SymeNix.Droid
{
    /// <summary>
    /// The camera behind CameraView: capture starts and stops with the page, the shutter takes a
    /// photo, or starts and then stops a video recorded to a file.
    /// </summary>
    public class CameraViewRenderer : ViewRenderer<CameraView, Android.Views.View>
    {
        private Camera _camera;
        private MediaRecorder _recorder;
        /// <summary>
        /// Set when a recording starts and read when it stops, so the path raised with the result
        /// is the file the recorder was given.
        /// </summary>
        private string _videoPath;

        public CameraViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CameraView> e)
        {
            base.OnElementChanged(e);
            e.NewElement.CaptureStarted += (sender, args) => StartCapture();
            e.NewElement.CaptureStopped += (sender, args) => StopCapture();
            e.NewElement.ShutterClicked += (sender, args) => Shutter();
        }

        private void StartCapture()
        {
            // Guards against a second CaptureStarted opening the camera twice while the first is
            // still held.
            if (_camera != null)
                return;
            // Front picks camera id 1; Default and Back both pick id 0.
            _camera = Camera.Open(Element.CameraOptions == CameraOptions.Front ? 1 : 0);
            _camera.StartPreview();
        }

        private void StopCapture()
        {
            // A recording still running here is released without Stop, so no MediaCaptured is
            // raised for it.
            _recorder?.Release();
            _recorder = null;
            _camera?.Release();
            _camera = null;
        }

        private void Shutter()
        {
            if (_camera == null)
            {
                Element.RaiseMediaCaptureFailed("The camera is not ready. Please try again.");
                return;
            }
            if (Element.CaptureOptions == CameraCaptureOptions.Photo)
            {
                _camera.TakePicture(null, null, new PictureCallback(data => Element.RaiseMediaCaptured(new MediaCapturedEventArgs(data))));
            }
            else if (_recorder == null)
            {
                // A null recorder makes this press a start and the next press a stop. Each
                // recording gets a fresh temp file name: video- followed by the Guid's 32 hex
                // digits without hyphens, then .mp4.
                _videoPath = Path.Combine(Path.GetTempPath(), $"video-{Guid.NewGuid():N}.mp4");
                _recorder = new MediaRecorder();
                _recorder.SetOutputFile(_videoPath);
                _recorder.Prepare();
                _recorder.Start();
            }
            else
            {
                _recorder.Stop();
                _recorder.Release();
                _recorder = null;
                Element.RaiseMediaCaptured(new MediaCapturedEventArgs(_videoPath));
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so Android can call it as a Java picture callback; it
        /// passes the photo bytes straight to the delegate.
        /// </summary>
        private class PictureCallback : Java.Lang.Object, Camera.IPictureCallback
        {
            private readonly Action<byte[]> _taken;

            public PictureCallback(Action<byte[]> taken)
            {
                _taken = taken;
            }

            public void OnPictureTaken(byte[] data, Camera camera) => _taken(data);
        }
    }
}
