// Stand-in for Android's camera and media recorder (the device can't be reached here): the camera
// is a plain stand-in whose picture is a one-pixel image, and a recording is a small file written
// where the app asks for it.
using System;
using System.IO;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        private static readonly byte[] Frame = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private bool _released;

        private Camera()
        {
        }

        public interface IShutterCallback
        {
            void OnShutter();
        }

        public interface IPictureCallback
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public static Camera Open(int cameraId) => new Camera();

        public void StartPreview()
        {
        }

        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            if (_released)
                throw new InvalidOperationException("Camera is being used after Camera.release() was called");
            shutter?.OnShutter();
            jpeg?.OnPictureTaken((byte[])Frame.Clone(), this);
        }

        public void Release() => _released = true;
    }
}

namespace Android.Media
{
    public class MediaRecorder : Java.Lang.Object
    {
        private string _path;
        private bool _recording;

        public void SetOutputFile(string path) => _path = path;

        public void Prepare()
        {
            if (_path == null)
                throw new InvalidOperationException("No output file was set.");
        }

        public void Start() => _recording = true;

        public void Stop()
        {
            if (!_recording)
                throw new InvalidOperationException("stop called in an invalid state");
            _recording = false;
            File.WriteAllBytes(_path, new byte[] { 0, 0, 0, 24, 102, 116, 121, 112, 109, 112, 52, 50 });
        }

        public void Release()
        {
        }
    }
}
