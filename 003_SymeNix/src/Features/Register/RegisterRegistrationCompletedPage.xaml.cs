/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Register
{
    public partial class RegisterRegistrationCompletedPage : ContentPage
    {
        public RegisterRegistrationCompletedPage()
        {
            // Without this call, the page shows none of its XAML content.
            InitializeComponent();
        }
    }
}
