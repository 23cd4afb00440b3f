using Xamarin.Forms;

namespace SymeNix
{
    /// <summary>The navigation page that holds the pages before sign-in.</summary>
    public class ZaltedexNavigationPage : NavigationPage
    {
    }
}
