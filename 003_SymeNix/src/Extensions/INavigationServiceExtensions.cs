/*
 * Named navigation shortcuts on Prism's INavigationService. The page routes go through
 * AnalyticsNavigate with absolute URIs, which rebuild the navigation stack from its root. The
 * dashboard instead replaces the application's MainPage with a new DashboardShell.
 */
using System.Threading.Tasks;
using SymeNix.Features;
using SymeNix.Features.Dashboard;
using SymeNix.Services.Authentication;
using Prism;
using Prism.Ioc;
using Prism.Navigation;

namespace SymeNix.Extensions
{
    public static class INavigationServiceExtensions
    {
        public static Task NavigateToUpdateNeededPage(this INavigationService navigationService) =>
            navigationService.AnalyticsNavigate("/UpdateNeededPage");

        /// <summary>A signed-in member goes to the dashboard, a visitor to the home page.</summary>
        public static async Task AutoNavigateToAppropriateHomePage(this INavigationService navigationService)
        {
            // The service is resolved from the Prism container on each call, because an extension
            // method has no constructor to receive it.
            var authenticationService = PrismApplicationBase.Current.Container.Resolve<IAuthenticationService>();
            if (await authenticationService.IsUserLoggedIn())
                navigationService.LoadDashboard();
            else
                await navigationService.NavigateToHomePageRoot();
        }

        /// <summary>
        /// Setting MainPage swaps the whole page tree rather than pushing onto the Prism stack;
        /// isGuest is passed to the new shell.
        /// </summary>
        public static void LoadDashboard(this INavigationService navigationService, bool isGuest = false) =>
            PrismApplicationBase.Current.MainPage = new DashboardShell(isGuest);

        public static Task NavigateToHomePageRoot(this INavigationService navigationService) =>
            navigationService.AnalyticsNavigate("/ZaltedexNavigationPage/HomePage");

        public static Task NavigateToRegistrationPage(this INavigationService navigationService) =>
            navigationService.AnalyticsNavigate("/ZaltedexNavigationPage/HomePage/RegisterMobilePage");
    }
}
