/*
 * Shared Xamarin.Forms colors, each parsed from a hex RGB string when the class is first used.
 */
using Xamarin.Forms;

namespace SymeNix.Common.Constants
{
    public static class CustomColors
    {
        public static Color Zaltedex = Color.FromHex("#892042");
        public static Color ZaltedexOldBrick = Color.FromHex("#95203f");
        public static Color LightGrey = Color.FromHex("#f5f5f5");
    }
}
