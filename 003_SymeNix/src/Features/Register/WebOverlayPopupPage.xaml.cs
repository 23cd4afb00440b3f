/*
 * A popup page that shows the given URL in its web view and closes itself when its button is
 * clicked.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Register
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebOverlayPopupPage : PopupPage
    {
        public WebOverlayPopupPage(string url)
        {
            InitializeComponent();
            Web.Source = url;
        }

        /// <summary>
        /// Pops the topmost page from the popup stack.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
