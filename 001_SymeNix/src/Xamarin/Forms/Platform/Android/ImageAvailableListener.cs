/*
 * Copies the newest camera frame's first plane into a byte array and hands it to Photo
 * subscribers.
 */
using System;
using Android.Media;

namespace Xamarin.Forms.Platform.Android
{
    internal class ImageAvailableListener : Java.Lang.Object, ImageReader.IOnImageAvailableListener
    {
        public event EventHandler<byte[]> Photo;

        public void OnImageAvailable(ImageReader reader)
        {
            global::Android.Media.Image image = null;
            try
            {
                image = reader.AcquireLatestImage();
                var buffer = image.GetPlanes()[0].Buffer;
                var data = new byte[buffer.Capacity()];
                buffer.Get(data);
                Photo?.Invoke(this, data);
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                // Closing in finally returns the frame to the reader even when acquiring or
                // copying throws. Any error, such as a null image when none is ready, is
                // swallowed.
                image?.Close();
            }
        }
    }
}
