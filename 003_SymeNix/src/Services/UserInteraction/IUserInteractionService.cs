/*
 * User feedback shared by view models: progress dialogs, connectivity warnings, error, failure and
 * information popups, custom popups, and logout followed by navigation.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Features;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;

namespace SymeNix.Services.UserInteraction
{
    public interface IUserInteractionService
    {
        /// <summary>
        /// The returned dialog stays shown until it is disposed, which callers do with a using
        /// block.
        /// </summary>
        IProgressDialog ShowProgressDialog(string message);

        /// <summary>True when the device is offline, after the user has been told so.</summary>
        Task<bool> WarnUserIfNoConnectivityAsync();

        Task ShowErrorMessagePopupAsync(string message);

        Task ShowErrorMessagePopupAndLogExceptionAsync(Exception exception);

        Task ShowFailureMessagePopupAsync(string message);

        Task ShowInformationMessagePopupAsync(string message);

        Task ShowPopupAsync(PopupPage page);

        Task ShowDialogPopupAsync(DialogPopupPageViewModel viewModel);

        Task Logout(bool navigateToLogin);
    }
}
