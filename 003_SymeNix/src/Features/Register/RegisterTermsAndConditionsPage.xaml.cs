/*
 * Code-behind for a Xamarin.Forms page whose content comes wholly from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterTermsAndConditionsPage : ContentPage
    {
        public RegisterTermsAndConditionsPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
