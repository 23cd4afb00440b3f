/*
 * Reads the private static RendererProperty field of the Android Platform class by reflection, and
 * lets a CameraView drop the renderer stored under it.
 */
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SymeNix.Controls
{
    static class VisualElementExtensions
    {
        public static BindableProperty RendererProperty
        {
            get { return (BindableProperty)typeof(Xamarin.Forms.Platform.Android.Platform).GetField("RendererProperty", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public static void ClearRenderer(this CameraView element)
        {
            element.ClearValue(RendererProperty);
        }
    }
}
