/*
 * View model for a popup whose single confirm command closes every open popup through the
 * navigation service. It takes no data and keeps no state beyond that command.
 */
using SymeNix.Common.ViewModels;
using SymeNix.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using SymeNix.Services.UserInteraction;

namespace SymeNix.Features.Home
{
    class TypesOfIdPopupPageViewModel : ViewModelBase
    {
        public TypesOfIdPopupPageViewModel(INavigationService navigationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            ConfirmCommand = new AnalyticsDelegateCommand(Confirm);

        }

        AnalyticsDelegateCommand _confirmCommand;
        /// <summary>
        /// Gets or sets the property value
        /// </summary>
        public AnalyticsDelegateCommand ConfirmCommand
        {
            get { return _confirmCommand; }
            set { SetProperty(ref _confirmCommand, value); }
        }

        /// <summary>
        /// This runs as async void from the command, so a failure in ClearPopupStackAsync is not
        /// returned to any caller.
        /// </summary>
        private async void Confirm()
        {
            await NavigationService.ClearPopupStackAsync();
        }
    }
}
