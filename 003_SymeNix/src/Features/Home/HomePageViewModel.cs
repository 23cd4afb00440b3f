/*
 * Drives a home screen that offers login, registration or guest entry, each wrapped in an
 * AnalyticsDelegateCommand built in the constructor. When the page appears, mobile settings are
 * fetched, and the login image URL is then copied into BackgroundImageUrl for binding. Login and
 * registration navigate by page name. Guest entry shows a progress dialog, pauses briefly, opens
 * the dashboard and hides the dialog.
 */
using Acr.UserDialogs;
using SymeNix.Commands;
using SymeNix.Extensions;
using SymeNix.Common.ViewModels;
using SymeNix.Services.Account;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using System;
using System.Runtime.CompilerServices;
using Prism.Commands;
using System.Threading.Tasks;

namespace SymeNix.Features.Home
{
    class HomePageViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;

        private readonly IMobileSettingsService _mobileSettingsService;
        public HomePageViewModel(INavigationService navigationService
            , IUserInteractionService userInteractionService
            ,ISettingsService settingsService, IMobileSettingsService mobileSettingsService)
            : base(navigationService, userInteractionService)
        {
            _settingsService = settingsService;
            _mobileSettingsService = mobileSettingsService;
            Title = "Home";
            LoginCommand = new AnalyticsDelegateCommand(Login);
            RegisterCommand = new AnalyticsDelegateCommand(Register);
            ContinueAsAGuestCommand = new AnalyticsDelegateCommand(ContinueAsAGuest);
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
        }
        public AnalyticsDelegateCommand OnAppearingCommand { get; }
        public async void OnAppearing()
        {
            // The fetch is awaited before MobileSettings is read, so the image URL is taken only
            // after GetMobileSettings has finished.
            await _mobileSettingsService.GetMobileSettings();
            BackgroundImageUrl = _settingsService.MobileSettings.LoginImageUrl;
        }
        
        AnalyticsDelegateCommand _LoginCommand;
        public AnalyticsDelegateCommand LoginCommand
        {
            get { return _LoginCommand; }
            set { SetProperty(ref _LoginCommand, value); }
        }

        private async void Login()
        {
            await NavigationService.AnalyticsNavigate("LoginPage");
        }

        AnalyticsDelegateCommand _RegisterCommand;
        public AnalyticsDelegateCommand RegisterCommand
        {
            get { return _RegisterCommand; }
            set { SetProperty(ref _RegisterCommand, value); }
        }

        private async void Register()
        {
            await NavigationService.AnalyticsNavigate("RegisterMobilePage");
        }

        AnalyticsDelegateCommand _ContinueAsAGuestCommand;
        public AnalyticsDelegateCommand ContinueAsAGuestCommand
        {
            get { return _ContinueAsAGuestCommand; }
            set { SetProperty(ref _ContinueAsAGuestCommand, value); }
        }
        private string _BackgroundImageUrl;
        public string BackgroundImageUrl
        {
            get
            {
                return _BackgroundImageUrl;
            }
            private set
            {
                // The ordinal check skips the change notification when the value is unchanged.
                // Assigning the same URL twice, or null over null, raises no PropertyChanged
                // event.
                if (string.Equals(_BackgroundImageUrl, value, StringComparison.Ordinal))
                {
                    return;
                }
                _BackgroundImageUrl = value;
                RaisePropertyChanged();
            }
        }
        private async void ContinueAsAGuest()
        {
            var progressDialog = UserInteractionService.ShowProgressDialog("Logging in as guest..");
            // The dialog stays up for about 100 ms before the dashboard load starts.
            await Task.Delay(100);
            // The true argument opens the dashboard for a guest.
            NavigationService.LoadDashboard(true);
            // LoadDashboard is not awaited, so the dialog is hidden as soon as that call returns.
            progressDialog.Hide();
        }

    }
}
