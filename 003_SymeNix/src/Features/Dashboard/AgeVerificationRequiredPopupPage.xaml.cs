/*
 * Shows a popup whose bound view model offers two commands that both close every open popup with
 * animation; the continue command then sends the Shell to the "VerifyAgeTakeProfilePhotoPage"
 * route.
 */
using System;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

using Rg.Plugins.Popup.Services;
using SymeNix.Commands;
using Prism.Commands;

namespace SymeNix.Features.Dashboard
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class AgeVerificationRequiredPopupPage : PopupPage
    {
        public AgeVerificationRequiredPopupPage()
        {		
			InitializeComponent();
            // The view model is built directly here, so it takes no constructor dependencies.
            BindingContext = new AgeVerificationRequiredPopupPageViewModel();
        }
    }

    public class AgeVerificationRequiredPopupPageViewModel
    {
        public AgeVerificationRequiredPopupPageViewModel()
        {
            ContinueCommand = new AnalyticsDelegateCommand(Continue);
            DismissCommand = new AnalyticsDelegateCommand(Dismiss);
        }

        public AnalyticsDelegateCommand DismissCommand { get; set; }
        async void Dismiss()
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        public AnalyticsDelegateCommand ContinueCommand { get; set; }
        async void Continue()
        {
            // Popping first, and awaiting it, means the Shell navigation starts only after no
            // popup remains over the new page.
            await PopupNavigation.Instance.PopAllAsync(true);
            await Shell.Current.GoToAsync("VerifyAgeTakeProfilePhotoPage");
        }
    }
}
