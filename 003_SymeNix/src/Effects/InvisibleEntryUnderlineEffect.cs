using Xamarin.Forms;

namespace SymeNix.Effects
{
    /// <summary>Hides the native underline of an Entry; the platform effect does the drawing.</summary>
    public class InvisibleEntryUnderlineEffect : RoutingEffect
    {
        public InvisibleEntryUnderlineEffect() : base("SymeNix.InvisibleEntryUnderlineEffect")
        {
        }
    }
}
