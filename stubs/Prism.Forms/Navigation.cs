// Stand-in for Prism.Forms' navigation (Prism is not served here): pages registered by name are
// created through the container with their view model wired in, and a navigation URI is carried
// out on the page that owns the service: "Name", "A/B", "/Root/A/B" (a new MainPage; the pages
// after a NavigationPage are pushed inside it), "../../Name" (pops first), and GoBackAsync.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> GoBackAsync();
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    public static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, (Type Page, Type ViewModel)> Pages = new Dictionary<string, (Type, Type)>();

        public static void Register(string name, Type pageType, Type viewModelType) => Pages[name] = (pageType, viewModelType);

        /// <summary>Creates the page registered under <paramref name="name"/> and gives it its view model,
        /// with a navigation service of its own, unless the page set one itself.</summary>
        public static Page CreatePage(IContainerProvider container, string name)
        {
            if (!Pages.TryGetValue(name, out var entry))
                throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");
            var page = (Page)container.Resolve(entry.Page);
            if (entry.ViewModel != null && page.BindingContext == null)
            {
                var navigationService = (PageNavigationService)container.Resolve<INavigationService>();
                navigationService.Page = page;
                page.BindingContext = container is IContainerArguments withArguments
                    ? withArguments.Resolve(entry.ViewModel, typeof(INavigationService), navigationService)
                    : container.Resolve(entry.ViewModel);
            }
            return page;
        }
    }

    /// <summary>A container that can resolve a type with one constructor argument given.</summary>
    public interface IContainerArguments
    {
        object Resolve(Type type, Type argumentType, object argument);
    }

    public class PageNavigationService : INavigationService
    {
        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>The page this service navigates from; without one, the page on top of the app.</summary>
        public Page Page { get; set; }

        public async Task<INavigationResult> NavigateAsync(string name)
        {
            try
            {
                var path = name.Split('?')[0];
                var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (path.StartsWith("/"))
                {
                    await NavigateFromRoot(segments);
                }
                else
                {
                    var current = Page ?? TopPage();
                    if (segments.FirstOrDefault() == ".." && current.Parent is NavigationPage host)
                    {
                        for (; segments.FirstOrDefault() == ".."; segments.RemoveAt(0))
                            await host.PopAsync(false);
                        current = host.CurrentPage;
                    }
                    foreach (var segment in segments)
                        current = await Push(current, segment);
                }
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new NavigationResult { Exception = ex };
            }
        }

        public virtual async Task<INavigationResult> GoBackAsync()
        {
            var page = Page ?? TopPage();
            if (page.Navigation.ModalStack.Count > 0 && page.Navigation.ModalStack.Last() == page)
                await page.Navigation.PopModalAsync();
            else
                await page.Navigation.PopAsync();
            return new NavigationResult { Success = true };
        }

        protected Page CreatePage(string segment) => PageNavigationRegistry.CreatePage(_container, segment);

        /// <summary>Shows a page from <paramref name="current"/> and returns the page now on top.</summary>
        protected virtual Task<Page> Push(Page current, string segment) => PushPage(current, CreatePage(segment));

        protected async Task<Page> PushPage(Page current, Page page)
        {
            if (current is NavigationPage navigationPage)
                await navigationPage.PushAsync(page);
            else if (current.Parent is NavigationPage)
                await current.Navigation.PushAsync(page);
            else
                await current.Navigation.PushModalAsync(page);
            return page;
        }

        private async Task NavigateFromRoot(List<string> segments)
        {
            var root = CreatePage(segments[0]);
            Application.Current.MainPage = root;
            var current = root;
            foreach (var segment in segments.Skip(1))
                current = await Push(current, segment);
        }

        /// <summary>The page the user sees: the top modal page, else the current page of the main page.</summary>
        public static Page TopPage()
        {
            var main = Application.Current.MainPage;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            var page = modal ?? main;
            while (true)
            {
                if (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
                    page = navigationPage.CurrentPage;
                else if (page is Shell shell && shell.CurrentPage != null)
                    page = shell.CurrentPage;
                else
                    return page;
            }
        }
    }
}

namespace Prism.Ioc
{
    using Prism.Navigation;

    public static class NavigationRegistrationExtensions
    {
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry) where TView : Page =>
            registry.RegisterForNavigation(typeof(TView), null);

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry) where TView : Page =>
            registry.RegisterForNavigation(typeof(TView), typeof(TViewModel));

        private static IContainerRegistry RegisterForNavigation(this IContainerRegistry registry, Type view, Type viewModel)
        {
            PageNavigationRegistry.Register(view.Name, view, viewModel);
            return registry.Register(view, view);
        }
    }
}
