/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in its XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Register
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterSetPasswordPage : ContentPage
	{
		public RegisterSetPasswordPage()
		{
			// Builds the controls declared in the XAML, so they exist only after this call.
			InitializeComponent();
		}
	}
}
