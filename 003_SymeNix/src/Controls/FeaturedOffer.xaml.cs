/*
 * Sizes a featured offer's image to fill its green frame's inner width while keeping the picture's
 * aspect ratio, and only then shows the frame. When the image finishes loading before layout, it
 * waits for the first size change and then re-runs the same sizing with the original load result.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeaturedOffer : ContentView
    {
        public FeaturedOffer()
        {
            InitializeComponent();
        }

        void CachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // Width is -1 before layout; the size is then set once layout has given the view its
            // width.
            if (Width != -1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Dividing width by height gives, for an 800 by 400 image, a ratio of 2, so a
                    // 280-wide image gets a height of 140.
                    var ratio = (double)e.ImageInformation.OriginalWidth / (double)e.ImageInformation.OriginalHeight;

                    Image.WidthRequest = Width - (GreenFrame.Padding.Left + GreenFrame.Padding.Right);
                    Image.HeightRequest = Image.WidthRequest / ratio;
                    GreenFrame.IsVisible = true;
                });
            }
            else
            {
                SizeChanged += SizeOnceLaidOut;
            }

            void SizeOnceLaidOut(object laidOut, System.EventArgs args)
            {
                // Unsubscribing first means only one size change re-runs the sizing, not every
                // later resize.
                SizeChanged -= SizeOnceLaidOut;
                CachedImage_Success(sender, e);
            }
        }
    }
}
