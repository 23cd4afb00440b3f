/*
 * Runs the popup that confirms deleting a saved payment card. Dismiss closes every open popup.
 * Continue first checks connectivity, then shows a progress dialog and calls the account service
 * with Card.Id on a background thread. Back on the main thread, a failed response shows a failure
 * popup and leaves this popup open. A successful one closes all popups and pops the Shell page
 * underneath. Card must be set before ContinueCommand runs.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Commands;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Services.Account;
using SymeNix.Services.UserInteraction;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    public class ConfirmCardDeletionPopupPageViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IUserInteractionService _userInteractionService;

        /// <summary>
        /// Continue reads Card.Id, so this must hold the card to delete before the continue command
        /// fires.
        /// </summary>
        public CreditCardViewModel Card { get; set; }

        public ConfirmCardDeletionPopupPageViewModel(
            IAccountService accountService,
            IUserInteractionService userInteractionService)
        {
            _accountService = accountService;
            _userInteractionService = userInteractionService;

            ContinueCommand = new AnalyticsDelegateCommand(Continue);            
            DismissCommand = new AnalyticsDelegateCommand(Dismiss);
        }

        public AnalyticsDelegateCommand DismissCommand { get; set; }

        private async void Dismiss()
        {
            // PopAllAsync clears the whole Rg.Plugins popup stack, not only this popup.
            await PopupNavigation.Instance.PopAllAsync();
        }

        public AnalyticsDelegateCommand ContinueCommand { get; set; }

        private async void Continue()
        {
            try
            {
                // When this returns true the method exits before any progress dialog or service
                // call.
                if (await _userInteractionService.WarnUserIfNoConnectivityAsync())
                {
                    return;
                }
                // The dialog is disposed when the awaited Task.Run finishes. The main-thread work
                // queued inside may still be pending at that point.
                using (_userInteractionService.ShowProgressDialog("Deleting card"))
                {
                    await Task.Run(async () =>
                    {
                        var response = await _accountService.DeleteCard(Card.Id);

                        // The response is handled on the main thread because popups and navigation
                        // are UI work and the delete ran on a pool thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (response.IsSuccess == false)
                            {
                                // On failure the confirmation popup stays open, so the user can
                                // try again or dismiss.
                                await _userInteractionService.ShowFailureMessagePopupAsync(
                                "There was an error deleting your card.");

                                return;
                            }

                            // Popups are closed before the page pop. When opened from the
                            // edit-card page, that page is the one removed, returning the user
                            // past it.
                            await PopupNavigation.Instance.PopAllAsync();

                            await Shell.Current.Navigation.PopAsync();
                        });
                    });
                }
            }
            catch (Exception exception)
            {
                // Clears the popup stack first so the error popup is not stacked over the
                // confirmation.
                await PopupNavigation.Instance.PopAllAsync();

                await _userInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(exception);
            }
        }
    }
}
