/*
 * Xamarin.Forms page whose constructor only builds the controls declared in its XAML.
 */
namespace SymeNix.Features.Register
{
    public partial class RegisterCompleteRegistrationPage : global::Xamarin.Forms.ContentPage
    {
        public RegisterCompleteRegistrationPage()
        {
			InitializeComponent();
        }
    }
}
