// Stand-in for Prism.Plugin.Popups (not served here): a navigation service that shows popup pages
// on the popup stack and closes the top popup before it goes back a page.
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Plugin.Popups
{
    public class PopupPageNavigationService : PageNavigationService
    {
        public PopupPageNavigationService(IContainerProvider container) : base(container)
        {
        }

        public override async Task<INavigationResult> GoBackAsync()
        {
            if (PopupNavigation.Instance.PopupStack.Count == 0)
                return await base.GoBackAsync();
            // Only pops the popup; Prism.Plugin.Popups also runs the navigation callbacks on the
            // popup and on the page beneath it, then destroys the popup.
            await PopupNavigation.Instance.PopAsync();
            return new NavigationResult { Success = true };
        }

        protected override async Task<Page> Push(Page current, string segment)
        {
            var page = CreatePage(segment);
            if (!(page is PopupPage popup))
                return await PushPage(current, page);
            await PopupNavigation.Instance.PushAsync(popup);
            return popup;
        }
    }

    public static class PopupRegistrationExtensions
    {
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(typeof(IPopupNavigation), PopupNavigation.Instance);
            return containerRegistry.Register(typeof(INavigationService), typeof(PopupPageNavigationService));
        }
    }
}
