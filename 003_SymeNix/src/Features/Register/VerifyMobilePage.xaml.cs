/*
 * Xamarin.Forms page that only loads the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace SymeNix.Features.Register
{
    public partial class VerifyMobilePage : ContentPage
    {
        public VerifyMobilePage()
        {
            // Builds the XAML-declared controls; without it the page is empty.
            InitializeComponent();
        }
    }
}
