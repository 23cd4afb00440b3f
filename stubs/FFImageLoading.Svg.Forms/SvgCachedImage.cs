// Stand-in for FFImageLoading.Svg.Forms (not served here): the SVG image view; drawing is the renderer's work.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
