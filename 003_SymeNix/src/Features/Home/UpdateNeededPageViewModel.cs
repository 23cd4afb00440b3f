/*
 * Backs the page that tells the user a newer app version is required, and offers a store link or a
 * way to carry on. On appearing, it shows the background image from the cached mobile settings.
 * The store command opens this package's market listing, and Later sends the user to the dashboard
 * or the home page depending on sign-in.
 */
using SymeNix.Commands;
using SymeNix.Common.ViewModels;
using SymeNix.Extensions;
using SymeNix.Services.Settings;
using SymeNix.Services.UserInteraction;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SymeNix.Features.Home
{
    public class UpdateNeededPageViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;
        private string _backgroundImageUrl;

        public UpdateNeededPageViewModel(INavigationService navigationService, IUserInteractionService userInteractionService, ISettingsService settingsService)
            : base(navigationService, userInteractionService)
        {
            _settingsService = settingsService;
            Title = "Update needed";
            DisplayText = "A new version of the app is available. Please update it from the store to carry on.";
            OnAppearingCommand = new AnalyticsDelegateCommand(OnAppearing);
            GoToStoreCommand = new AnalyticsDelegateCommand(GoToStore);
            LaterCommand = new AnalyticsDelegateCommand(Later);
        }

        public string DisplayText { get; }

        public string BackgroundImageUrl
        {
            get => _backgroundImageUrl;
            private set => SetProperty(ref _backgroundImageUrl, value);
        }

        public AnalyticsDelegateCommand OnAppearingCommand { get; }

        public AnalyticsDelegateCommand GoToStoreCommand { get; }

        public AnalyticsDelegateCommand LaterCommand { get; }

        /// <summary>
        /// The version check has just fetched the mobile settings, so the cached ones are current.
        /// </summary>
        private void OnAppearing()
        {
            // With SettingsService, an empty cache yields a new MobileSettings rather than null,
            // so this read does not fail, although the URL may then be empty.
            BackgroundImageUrl = _settingsService.MobileSettings.LoginImageUrl;
        }

        private async void GoToStore()
        {
            // The market: URI scheme opens the Android store listing. It is built from the
            // installed package name, so it points at this app.
            await Launcher.OpenAsync($"market://details?id={AppInfo.PackageName}");
        }

        private async void Later()
        {
            // Lets the user continue without updating: a signed-in member reaches the dashboard,
            // anyone else the home page.
            await NavigationService.AutoNavigateToAppropriateHomePage();
        }
    }
}
