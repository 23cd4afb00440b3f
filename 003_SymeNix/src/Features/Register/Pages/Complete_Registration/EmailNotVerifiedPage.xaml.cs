/*
 * Xamarin.Forms page whose layout comes from its XAML, compiled at build time; the code adds no
 * behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Register.Pages.Complete_Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailNotVerifiedPage : ContentPage
    {
        public EmailNotVerifiedPage()
        {
            // Builds the XAML-declared controls; they exist only after this call.
            InitializeComponent();
        }
    }
}
