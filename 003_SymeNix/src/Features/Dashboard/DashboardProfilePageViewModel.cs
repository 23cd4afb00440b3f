/*
 * Backs the dashboard's Profile tab: each command bound by the page opens another screen, a web
 * overlay or the logout flow. Edit profile details and communication preferences go through Shell
 * route names, while payment details, help and refer-a-friend push new page instances onto the
 * Shell navigation stack. The privacy policy and terms overlays first check connectivity and then
 * open a popup page for a web address. Logout is the only command that changes shared state: it
 * resets the account service's profile and signs out before returning to the home page root.
 */
using Acr.UserDialogs;
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Extensions;
using SymeNix.Extensions.Types;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Features.Dashboard.Tabs.Profile.ReferAFriend;
using SymeNix.Features.Register;
using SymeNix.Services.Account;
using SymeNix.Services.Authentication;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard
{
    internal class DashboardProfilePageViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IAccountService _accountService;
        /// <summary>
        /// Holds the shell view model passed to the constructor, exposed through Dashboard with
        /// change notification so the page can bind to shell-level state.
        /// </summary>
        private DashboardShellViewModel _dashboard;
        private AnalyticsDelegateCommand _logoutCommand;
        private Prism.Commands.DelegateCommand _showEditProfileDetailsCommand;
        private Prism.Commands.DelegateCommand _showCommunicationPreferencesCommand;
        private AnalyticsDelegateCommand _showPaymentDetailsCommand;
        private Prism.Commands.DelegateCommand _showHelpCommand;
        private Prism.Commands.DelegateCommand _referAFriendCommand;
        private AnalyticsDelegateCommand _privacyPolicyCommand;
        private AnalyticsDelegateCommand _termsAndConditionsCommand;

        public DashboardShellViewModel Dashboard
        {
            get => _dashboard;
            set => SetProperty(ref _dashboard, value);
        }

        /// <summary>
        /// Every command is built as an AnalyticsDelegateCommand, including those whose properties
        /// are typed as Prism DelegateCommand, which compiles only because AnalyticsDelegateCommand
        /// is assignable to that type.
        /// </summary>
        public DashboardProfilePageViewModel(DashboardShellViewModel dashboardShellViewModel, INavigationService navigationService, IAccountService accountService, IAuthenticationService authenticationService, IUserInteractionService userInteractionService) : base(navigationService, userInteractionService)
        {
            Title = "Profile";
            _authenticationService = authenticationService;
            _accountService = accountService;
            Dashboard = dashboardShellViewModel;
            LogoutCommand = new AnalyticsDelegateCommand(Logout);
            ShowCommunicationPreferencesCommand = new AnalyticsDelegateCommand(ShowCommunicationPreferences);
            ShowPaymentDetailsCommand = new AnalyticsDelegateCommand(ShowPaymentDetails);
            ShowHelpCommand = new AnalyticsDelegateCommand(ShowHelp);
            ReferAFriendCommand = new AnalyticsDelegateCommand(ReferAFriend);
            ShowEditProfileDetailsCommand = new AnalyticsDelegateCommand(ShowEditProfileDetails);
            PrivacyPolicyCommand = new AnalyticsDelegateCommand(PrivacyPolicyOverlay);
            TermsAndConditionsCommand = new AnalyticsDelegateCommand(TermsAndConditionsOverlay);
        }

        public AnalyticsDelegateCommand LogoutCommand
        {
            get => _logoutCommand;
            set => SetProperty(ref _logoutCommand, value);
        }

        /// <summary>
        /// Nothing changes unless the user picks "Logout" in the confirmation dialog; Cancel makes
        /// ConfirmAsync return false and the method just returns.
        /// </summary>
        private async void Logout()
        {
            var result = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to logout?", "Confirm logout", "Logout", "Cancel");
            if (result)
            {
                // The progress dialog is disposed when the using block ends, so it stays visible
                // until navigation to the home page root has been awaited.
                using (UserInteractionService.ShowProgressDialog("Logging out"))
                {
                    // The profile is replaced with a new empty ProfileViewModel before the
                    // authentication service logs out, so the account service no longer holds the
                    // previous profile once the session ends.
                    _accountService.Profile = new ProfileViewModel();
                    _authenticationService.Logout();
                    await NavigationService.NavigateToHomePageRoot();
                }
            }
        }

        public Prism.Commands.DelegateCommand ShowEditProfileDetailsCommand { get => _showEditProfileDetailsCommand; set => SetProperty(ref _showEditProfileDetailsCommand, value); }

        private async void ShowEditProfileDetails()
        {
            // GoToAsync resolves this relative route name only if a page has been registered under
            // it with Shell routing.
            await Shell.Current.GoToAsync($"EditProfileDetailsPage");
        }

        public Prism.Commands.DelegateCommand ShowCommunicationPreferencesCommand { get => _showCommunicationPreferencesCommand; set => SetProperty(ref _showCommunicationPreferencesCommand, value); }

        private async void ShowCommunicationPreferences()
        {
            await Shell.Current.GoToAsync($"DashboardCommunicationPreferencesPage");
        }

        public AnalyticsDelegateCommand ShowPaymentDetailsCommand { get => _showPaymentDetailsCommand; set => SetProperty(ref _showPaymentDetailsCommand, value); }

        private async void ShowPaymentDetails()
        {
            // Unlike the route-based commands, these push a newly created page onto the current
            // Shell navigation stack, so each tap builds a fresh page instance.
            await Shell.Current.Navigation.PushAsync(new DashboardPaymentDetailsDisplayCardsPage());
        }

        public Prism.Commands.DelegateCommand ShowHelpCommand { get => _showHelpCommand; set => SetProperty(ref _showHelpCommand, value); }

        private async void ShowHelp()
        {
            await Shell.Current.Navigation.PushAsync(new DashboardHelpPage());
        }

        public Prism.Commands.DelegateCommand ReferAFriendCommand { get => _referAFriendCommand; set => SetProperty(ref _referAFriendCommand, value); }

        private async void ReferAFriend()
        {
            await Shell.Current.Navigation.PushAsync(new ReferAFriendTermsAndConditionsPage());
        }

        public AnalyticsDelegateCommand PrivacyPolicyCommand { get => _privacyPolicyCommand; set => SetProperty(ref _privacyPolicyCommand, value); }

        private async void PrivacyPolicyOverlay()
        {
            // WarnUserIfNoConnectivityAsync is negated here, so the overlay opens only when it
            // returns false; when it returns true nothing is shown by this method.
            if (!await UserInteractionService.WarnUserIfNoConnectivityAsync())
            {
                // The base address is passed through AddMobileViewQueryString before it reaches
                // the popup, which then loads the adjusted address.
                var uri = "https://www.company.example/articles/privacy-policy/".AddMobileViewQueryString();
                // The second argument to PushAsync asks Rg.Plugins.Popup to animate the popup as
                // it appears.
                await PopupNavigation.Instance.PushAsync(new WebOverlayPopupPage(uri), true);
            }
        }

        public AnalyticsDelegateCommand TermsAndConditionsCommand { get => _termsAndConditionsCommand; set => SetProperty(ref _termsAndConditionsCommand, value); }

        private async void TermsAndConditionsOverlay()
        {
            // Follows the same connectivity check and popup path as PrivacyPolicyOverlay; only the
            // address differs.
            if (!await UserInteractionService.WarnUserIfNoConnectivityAsync())
            {
                var uri = "https://www.company.example/articles/terms-and-conditions/".AddMobileViewQueryString();
                await PopupNavigation.Instance.PushAsync(new WebOverlayPopupPage(uri), true);
            }
        }
    }
}
