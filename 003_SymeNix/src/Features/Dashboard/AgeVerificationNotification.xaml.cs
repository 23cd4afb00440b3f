/*
 * Code-behind for a Xamarin.Forms view whose content is defined in XAML.
 */
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    public partial class AgeVerificationNotification : ContentView
    {
        public AgeVerificationNotification()
        {
            // Builds the XAML-declared elements before this view is used.
            InitializeComponent();
        }
    }
}
