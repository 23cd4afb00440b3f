/*
 * Builds the login page and moves focus from the email entry to the password entry once email
 * input is completed.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace SymeNix.Features.Login
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            // This must follow InitializeComponent, which creates Email.
            Email.Completed += Email_Completed;
        }

        private void Email_Completed(object sender, System.EventArgs e)
        {
            Password.Focus();
        }
    }
}
