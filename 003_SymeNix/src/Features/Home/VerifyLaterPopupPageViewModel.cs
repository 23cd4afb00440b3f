/*
 * Backs the verify-later popup opened from the document-photo step. Dismiss closes all popups and
 * restarts the parent's camera capture. Continue closes them and leaves verification, popping to
 * root under Shell or otherwise going to the registration terms page through the parent's
 * navigation service.
 */
using SymeNix.Common.ViewModels;
using SymeNix.Commands;
using SymeNix.Extensions;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using SymeNix.Features.Register;
using SymeNix.Services.UserInteraction;

namespace SymeNix.Features.Home
{
    class VerifyLaterPopupPageViewModel : ViewModelBase
    {
        public VerifyLaterPopupPageViewModel(INavigationService navigationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            ContinueCommand = new AnalyticsDelegateCommand(Continue);
            DismissCommand = new AnalyticsDelegateCommand(Dismiss);
        }

        /// <summary>
        /// Both commands use this view model, so ParentViewModel must be set before either one
        /// runs.
        /// </summary>
        VerifyAgeTakeDocumentPhotoPageViewModel _parentViewModel;
        public VerifyAgeTakeDocumentPhotoPageViewModel ParentViewModel
        {
            get { return _parentViewModel; }
            set { SetProperty(ref _parentViewModel, value); }
        }

        bool _userDeniedPermissions;
        public bool UserDeniedPermissions
        {
            get { return _userDeniedPermissions; }
            set { SetProperty(ref _userDeniedPermissions, value); }
        }

        AnalyticsDelegateCommand _dismissCommand;
        public AnalyticsDelegateCommand DismissCommand
        {
            get { return _dismissCommand; }
            set { SetProperty(ref _dismissCommand, value); }
        }

        private async void Dismiss()
        {
            await PopupNavigation.Instance.PopAllAsync();

            // The camera is restarted only after the popups are gone.
            ParentViewModel.RestartCameraCapture();
        }

        AnalyticsDelegateCommand _continueCommand;
        public AnalyticsDelegateCommand ContinueCommand
        {
            get { return _continueCommand; }
            set { SetProperty(ref _continueCommand, value); }
        }

        private async void Continue()
        {
            await PopupNavigation.Instance.PopAllAsync();

            if (Shell.Current != null)
            {
                // Under Shell the user returns to the root page without finishing verification,
                // and the shared attempt is not cleared here.
                await Shell.Current.Navigation.PopToRootAsync();
            }
            else
            {
                await ParentViewModel.NavigationService.AnalyticsNavigate(nameof(RegisterTermsAndConditionsPage));
            }
        }
    }
}
