/*
 * Backs the page that edits one saved card. The user can change its default flag and save, cancel,
 * or start deletion. Save checks connectivity, then sends Card.Id and Card.IsDefault to the
 * account service on a background thread. Back on the main thread, it pops the page on success or
 * shows a failure popup otherwise. DeleteCard hands the same Card object to the confirmation
 * popup, which on success also closes this page. Cancel pops the page without calling the service.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    internal class DashboardPaymentDetailsEditCardPageViewModel : ViewModelBase
    {
        CreditCardViewModel _Card;
        DashboardShellViewModel _Dashboard;
        private readonly IAccountService _accountService;

        /// <summary>
        /// The same instance is passed to the deletion popup, so both act on one card. Save and
        /// DeleteCard both read Card.Id, so Card must be set first.
        /// </summary>
        public CreditCardViewModel Card
        {
            get { return _Card; }
            set { SetProperty(ref _Card, value); }
        }

        /// <summary>
        /// Filled from the injected shell view model. Nothing in this class reads it.
        /// </summary>
        public DashboardShellViewModel Dashboard
        {
            get { return _Dashboard; }
            set { SetProperty(ref _Dashboard, value); }
        }

        public DashboardPaymentDetailsEditCardPageViewModel(DashboardShellViewModel dashboardShellViewModel, IAccountService accountService, INavigationService navigationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Dashboard = dashboardShellViewModel;
            _accountService = accountService;
            CancelCommand = new AnalyticsDelegateCommand(Cancel);            
            SaveCommand = new AnalyticsDelegateCommand(Save);
            DeleteCardCommand = new AnalyticsDelegateCommand(DeleteCard);
        }

        private AnalyticsDelegateCommand _DeleteCardCommand;
        public AnalyticsDelegateCommand DeleteCardCommand
        {
            get { return _DeleteCardCommand; }
            set { SetProperty(ref _DeleteCardCommand, value); }
        }

        private async void DeleteCard()
        {
            // No result comes back here. The popup handles the delete outcome itself, including
            // popping this page on success.
            await PopupNavigation.Instance.PushAsync(new ConfirmCardDeletionPopupPage(Card));
        }

        private AnalyticsDelegateCommand _CancelCommand;
        public AnalyticsDelegateCommand CancelCommand
        {
            get { return _CancelCommand; }
            set { SetProperty(ref _CancelCommand, value); }
        }

        private async void Cancel()
        {
            // Leaves the page with no service call, so nothing is sent to the account service.
            await Shell.Current.Navigation.PopAsync();
        }

        private AnalyticsDelegateCommand _SaveCommand;
        public AnalyticsDelegateCommand SaveCommand
        {
            get { return _SaveCommand; }
            set { SetProperty(ref _SaveCommand, value); }
        }

        private async void Save()
        {
            // On Submit
            try
            {
                // Returns early when the check reports true, before any progress dialog is shown.
                if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
                {
                    return;
                }
                // The dialog closes when Task.Run completes, which can be before the queued
                // main-thread code below runs.
                using (UserInteractionService.ShowProgressDialog("Updating card preferences"))
                {
                    await Task.Run(async () =>
                    {
                        // Only the card id and its default flag are sent. No other card field is
                        // saved by this command.
                        var response = await _accountService.SetDefaultCardPreference(Card.Id, Card.IsDefault);

                        // Result handling is marshalled to the main thread because navigation and
                        // popups must run there.
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            if (response.IsSuccess == false)
                            {
                                // The page stays open on failure, so the user can retry or cancel.
                                await UserInteractionService.ShowFailureMessagePopupAsync(
                                "There was an error updating your card preferences.");

                                return;
                            }

                            await Shell.Current.Navigation.PopAsync();
                        });

                    });
                }
            }
            catch (Exception exception)
            {
                // Unlike the deletion popup, no popup stack is cleared here before the error is
                // shown.
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
            }
        }
    }
}
