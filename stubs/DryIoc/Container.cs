// Stand-in for DryIoc (not served here): a small working container with singletons, instances,
// transients, constructor injection, resolution of unregistered concrete types, a later
// registration replacing an earlier one, and resolution while registration is still going on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    public interface IResolver
    {
        object Resolve(Type serviceType);
    }

    public interface IContainer : IResolver
    {
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver) => (TService)resolver.Resolve(typeof(TService));
    }

    public sealed class Container : IContainer
    {
        private readonly Dictionary<Type, Func<IDictionary<Type, object>, object>> _factories = new Dictionary<Type, Func<IDictionary<Type, object>, object>>();

        public void Register(Type serviceType, Type implementationType, bool singleton)
        {
            if (!singleton)
            {
                _factories[serviceType] = args => Create(implementationType, args);
                return;
            }
            object instance = null;
            _factories[serviceType] = args => instance ?? (instance = Create(implementationType, args));
        }

        public void RegisterInstance(Type serviceType, object instance) => _factories[serviceType] = args => instance;

        public void RegisterDelegate(Type serviceType, Func<object> factory) => _factories[serviceType] = args => factory();

        public bool IsRegistered(Type serviceType) => _factories.ContainsKey(serviceType);

        public object Resolve(Type serviceType) => Resolve(serviceType, null);

        /// <summary>Resolves a service; <paramref name="args"/> supplies constructor arguments by type.</summary>
        public object Resolve(Type serviceType, IDictionary<Type, object> args)
        {
            if (args != null && args.TryGetValue(serviceType, out var given))
                return given;
            if (_factories.TryGetValue(serviceType, out var factory))
                return factory(args);
            // This stub builds any unregistered concrete class. A default DryIoc container throws
            // for an unregistered type unless its rules allow concrete types.
            if (IsConcrete(serviceType))
                return Create(serviceType, args);
            throw new InvalidOperationException($"Unable to resolve {serviceType.FullName}: it is not registered.");
        }

        private object Create(Type type, IDictionary<Type, object> args)
        {
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                if (parameters.All(p => CanResolve(p, args)))
                    return constructor.Invoke(parameters.Select(p => ResolveParameter(p, args)).ToArray());
            }
            throw new InvalidOperationException($"Unable to resolve {type.FullName}: no constructor has only resolvable arguments.");
        }

        private bool CanResolve(ParameterInfo parameter, IDictionary<Type, object> args) =>
            (args != null && args.ContainsKey(parameter.ParameterType)) || _factories.ContainsKey(parameter.ParameterType)
            || parameter.HasDefaultValue || IsConcrete(parameter.ParameterType);

        private object ResolveParameter(ParameterInfo parameter, IDictionary<Type, object> args)
        {
            var type = parameter.ParameterType;
            if ((args == null || !args.ContainsKey(type)) && !_factories.ContainsKey(type) && parameter.HasDefaultValue)
                return parameter.DefaultValue;
            return Resolve(type, args);
        }

        private static bool IsConcrete(Type type) =>
            type.IsClass && !type.IsAbstract && type != typeof(string) && !type.IsPrimitive && type.GetConstructors().Length > 0;
    }
}
