/*
 * Gives user feedback by pushing popup pages onto the Rg popup stack, logging exceptions to App
 * Center Crashes, and navigating through Prism. The error, failure and information messages differ
 * only in their titles. Each one goes through ShowMessageAsync, which wraps the text in a
 * MessagePopupPage whose view model also receives the navigation service.
 */
using System;
using System.Threading.Tasks;
using SymeNix.Constants;
using SymeNix.Extensions;
using SymeNix.Features;
using SymeNix.Services.Authentication;
using SymeNix.Services.NetworkConnectivity;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace SymeNix.Services.UserInteraction
{
    /// <summary>
    /// Messages are shown as the app's MessagePopupPage and DialogPopupPage on the popup stack;
    /// progress is an Acr.UserDialogs loading dialog.
    /// </summary>
    public class UserInteractionService : IUserInteractionService
    {
        private readonly INavigationService _navigationService;
        private readonly IConnectivityService _connectivityService;
        private readonly IAuthenticationService _authenticationService;

        public UserInteractionService(INavigationService navigationService, IConnectivityService connectivityService, IAuthenticationService authenticationService)
        {
            _navigationService = navigationService;
            _connectivityService = connectivityService;
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// The dialog shows at once, and disposing the returned IProgressDialog hides it.
        /// </summary>
        public IProgressDialog ShowProgressDialog(string message) => UserDialogs.Instance.Loading(message);

        public async Task<bool> WarnUserIfNoConnectivityAsync()
        {
            // Returns false when online so that callers carry on. True means a failure popup was
            // pushed and the caller should stop, as RegisterRegistrationCompletedPageViewModel
            // does.
            if (_connectivityService.HasInternetAccess)
                return false;
            await ShowFailureMessagePopupAsync("You are offline. Please check your internet connection and try again.");
            return true;
        }

        public Task ShowErrorMessagePopupAsync(string message) => ShowMessageAsync(message, "Oops!");

        public Task ShowErrorMessagePopupAndLogExceptionAsync(Exception exception)
        {
            // The exception goes to Crashes, and the user sees only a generic text joined with
            // Messages.PleaseTryAgain.
            Crashes.TrackError(exception);
            return ShowErrorMessagePopupAsync($"Something went wrong. {Messages.PleaseTryAgain}");
        }

        public Task ShowFailureMessagePopupAsync(string message) => ShowMessageAsync(message, "Sorry");

        public Task ShowInformationMessagePopupAsync(string message) => ShowMessageAsync(message, "Information");

        /// <summary>
        /// The returned task completes once the popup has been pushed, not when it is closed.
        /// </summary>
        public Task ShowPopupAsync(PopupPage page) => PopupNavigation.Instance.PushAsync(page);

        public Task ShowDialogPopupAsync(DialogPopupPageViewModel viewModel) => ShowPopupAsync(new DialogPopupPage(viewModel));

        /// <summary>Signs the member out and goes to the login page, or else to the home page.</summary>
        public async Task Logout(bool navigateToLogin)
        {
            // Sign-out runs before navigation starts. Both routes are absolute, so the navigation
            // stack is rebuilt from its root.
            _authenticationService.Logout();
            if (navigateToLogin)
                await _navigationService.AnalyticsNavigate("/ZaltedexNavigationPage/HomePage/LoginPage");
            else
                await _navigationService.NavigateToHomePageRoot();
        }

        private Task ShowMessageAsync(string message, string title) =>
            ShowPopupAsync(new MessagePopupPage(new MessagePopupPageViewModel(message, _navigationService, title)));
    }
}
