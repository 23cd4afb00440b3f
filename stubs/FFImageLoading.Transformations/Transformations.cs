// Stand-in for FFImageLoading.Transformations (not served here): the settings of the transformations
// the XAML applies; applying them to pixels is the renderer's work.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string BorderHexColor { get; set; }

        public double BorderSize { get; set; }
    }

    public class TintTransformation : ITransformation
    {
        public string HexColor { get; set; }

        public bool EnableSolidColor { get; set; }
    }
}
