/*
 * Shows a popup whose title, body, button texts and button commands come from a view model; the
 * attribute makes property changes notify the page's bindings.
 */
using PropertyChanged;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace SymeNix.Features
{
    public partial class DialogPopupPage : PopupPage
    {
        public DialogPopupPage(DialogPopupPageViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;
        }
    }

    [AddINotifyPropertyChangedInterface]
    public class DialogPopupPageViewModel
    {
        public string Title { get; set; }

        public string BodyText { get; set; }

        public string ContinueButtonText { get; set; }

        /// <summary>
        /// Callers that leave this unset get "Dismiss" as the label.
        /// </summary>
        public string DismissButtonText { get; set; } = "Dismiss";

        public Command ContinueCommand { get; set; }

        public Command DismissCommand { get; set; }
    }
}
