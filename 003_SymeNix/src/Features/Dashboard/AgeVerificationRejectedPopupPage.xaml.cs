/*
 * Shows why an age check was rejected, and the view model behind it offers two commands: one
 * closes every open popup, the other closes them and then opens the profile photo step.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms.Xaml;

using System;

using Xamarin.Forms;

using Rg.Plugins.Popup.Services;

using SymeNix.Commands;

namespace SymeNix.Features.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgeVerificationRejectedPopupPage : PopupPage
    {
        public AgeVerificationRejectedPopupPage(string rejectionReason)
        {
            InitializeComponent();

            BindingContext = new AgeVerificationRejectedPopupPageViewModel(rejectionReason);
        }
    }

    public class AgeVerificationRejectedPopupPageViewModel
    {
        public AgeVerificationRejectedPopupPageViewModel(string rejectionReason)
        {
            ContinueCommand = new AnalyticsDelegateCommand(Continue);
            DismissCommand = new AnalyticsDelegateCommand(Dismiss);

            // A period is always appended, so "Blurry photo" becomes "Blurry photo.", and a null
            // reason gives just ".".
            RejectionReason = rejectionReason + ".";
        }

        public string RejectionReason { get; set; }

        public AnalyticsDelegateCommand DismissCommand { get; set; }

        void Dismiss()
        {
            // The close is not awaited, so Dismiss returns before the popups have finished
            // closing.
            PopupNavigation.Instance.PopAllAsync(true);
        }

        public AnalyticsDelegateCommand ContinueCommand { get; set; }

        async void Continue()
        {
            await PopupNavigation.Instance.PopAllAsync(true);

            // This runs only after every popup has closed.
            await Shell.Current.GoToAsync("VerifyAgeTakeProfilePhotoPage");
        }
    }
}
