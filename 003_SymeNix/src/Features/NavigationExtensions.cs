/*
 * Navigation helpers that log each Prism navigation as an App Center Analytics event, and that
 * empty the Rg popup stack.
 */
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;

namespace SymeNix.Features
{
    public static class NavigationExtensions
    {
        /// <summary>Tracks the navigation, then navigates.</summary>
        public static async Task AnalyticsNavigate(this INavigationService navigationService, string name)
        {
            Analytics.TrackEvent($"Navigate:{name}");
            // Prism reports a navigation failure in the result rather than throwing it, so the
            // exception message is tracked as a second event and is not rethrown.
            var result = await navigationService.NavigateAsync(name);
            if (result.Exception != null)
                Analytics.TrackEvent($"Navigate:{name}:failed:{result.Exception.Message}");
        }

        /// <summary>Closes every popup on show.</summary>
        public static async Task ClearPopupStackAsync(this INavigationService navigationService, bool animate = true)
        {
            // Popping only when the stack holds a popup skips the call when the stack is empty.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAllAsync(animate);
        }
    }
}
