/*
 * Popup page whose XAML bindings read from the view model given at construction.
 */
using Rg.Plugins.Popup.Pages;

namespace SymeNix.Features
{
    public partial class MessagePopupPage : PopupPage
    {
        public MessagePopupPage(MessagePopupPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
