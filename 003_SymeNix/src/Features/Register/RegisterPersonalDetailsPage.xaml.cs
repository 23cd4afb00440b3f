/*
 * Shows the lowercased date pattern as the date-of-birth hint while that field has focus, then
 * puts back the hint it had at construction.
 */
using SymeNix.Sources;
using Xamarin.Forms;

namespace SymeNix.Features.Register
{
    public partial class RegisterPersonalDetailsPage : ContentPage
    {
        private readonly string _dateOfBirthPlaceHolder;
        public RegisterPersonalDetailsPage()
        {
            InitializeComponent();

            DateOfBirth.Focused += DateOfBirth_Focused;
            DateOfBirth.Unfocused += DateOfBirth_Unfocused;

            // Read after InitializeComponent has built the field, so later focus changes cannot
            // overwrite this value.
            _dateOfBirthPlaceHolder = DateOfBirth.Placeholder;
        }

        private void DateOfBirth_Unfocused(object sender, FocusEventArgs e) => DateOfBirth.Placeholder = _dateOfBirthPlaceHolder;

        private void DateOfBirth_Focused(object sender, FocusEventArgs e) => DateOfBirth.Placeholder = DateConst.PatternFormat.ToLowerInvariant();
    }
}
