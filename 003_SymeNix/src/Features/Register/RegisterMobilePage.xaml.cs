/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterMobilePage
    {
        /// <summary>
        /// InitializeComponent builds the page's elements from its markup; without it the page is
        /// empty.
        /// </summary>
        public RegisterMobilePage() => InitializeComponent();
    }
}
