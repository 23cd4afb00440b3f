/*
 * Backs the page shown after registration. Its one command checks connectivity, then signs the new
 * account in while a progress dialog is shown. On success it replaces the main page with the
 * dashboard; on failure it shows the response's message. Exceptions are logged and reported
 * through the interaction service.
 */
using System;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Extensions;
using SymeNix.Features.Register.Services;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;

namespace SymeNix.Features.Register
{
    public class RegisterRegistrationCompletedPageViewModel : ViewModelBase
    {
        private readonly IRegistrationService _registrationService;

        public RegisterRegistrationCompletedPageViewModel(INavigationService navigationService, IUserInteractionService userInteractionService, IRegistrationService registrationService)
            : base(navigationService, userInteractionService)
        {
            _registrationService = registrationService;
            Title = "Registration complete";
            ContinueCommand = new AnalyticsDelegateCommand(Continue);
        }

        public AnalyticsDelegateCommand ContinueCommand { get; }

        /// <summary>
        /// Signs in with the credentials kept from registration or login, then opens the dashboard.
        /// </summary>
        private async void Continue()
        {
            // When the device is offline, the service has already shown a warning popup, so the
            // login is not attempted.
            if (await UserInteractionService.WarnUserIfNoConnectivityAsync())
            {
                return;
            }

            try
            {
                // The dialog is disposed when the block ends. That happens after a failure popup
                // has been pushed, or as an exception leaves the block, before the catch shows its
                // own popup.
                using (UserInteractionService.ShowProgressDialog("Logging in"))
                {
                    var response = await _registrationService.LoginToNewAccount();
                    // Any value other than true takes the error branch, where the response's own
                    // message is shown.
                    if (response.IsSuccess == true)
                    {
                        NavigationService.LoadDashboard();
                    }
                    else
                    {
                        await UserInteractionService.ShowErrorMessagePopupAsync(response.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // The implementation logs the exception to App Center Crashes and shows a generic
                // message rather than the exception text.
                await UserInteractionService.ShowErrorMessagePopupAndLogExceptionAsync(ex);
            }
        }
    }
}
