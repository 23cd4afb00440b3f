// Stand-in for Prism.DryIoc.Forms (Prism is not served here): the application base on the DryIoc
// stand-in's container, and GetContainer() to reach that container while types are registered.
using System;
using System.Collections.Generic;
using DryIoc;
using Prism.Ioc;
using Prism.Navigation;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// The container is built with no rules; Prism.DryIoc passes its container rules here.
        /// </summary>
        protected override IContainerExtension CreateContainerExtension() => new DryIocContainerExtension(new Container());
    }

    public sealed class DryIocContainerExtension : IContainerExtension, IContainerArguments
    {
        public DryIocContainerExtension(Container container)
        {
            Instance = container;
        }

        public Container Instance { get; }

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, Type argumentType, object argument) =>
            Instance.Resolve(type, new Dictionary<Type, object> { [argumentType] = argument });

        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.Register(from, to, false);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, true);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }
    }

    public static class PrismIocExtensions
    {
        public static IContainer GetContainer(this IContainerRegistry containerRegistry) =>
            ((DryIocContainerExtension)containerRegistry).Instance;
    }
}
