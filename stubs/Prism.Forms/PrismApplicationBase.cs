// Stand-in for Prism.Forms' application base (Prism is not served here): builds the container,
// lets the platform initializer and then the app register their types, and calls OnInitialized.
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase(IPlatformInitializer initializer)
        {
            var container = CreateContainerExtension();
            Container = container;
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = container.Resolve<INavigationService>();
            OnInitialized();
        }

        public new static PrismApplicationBase Current => (PrismApplicationBase)Application.Current;

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Services
{
    /// <summary>Only its namespace is imported by the app.</summary>
    public interface IPageDialogService
    {
    }
}
