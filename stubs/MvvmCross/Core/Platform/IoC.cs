// Stand-in for MvvmCross 5's MvvmCross.Platform.IoC (MvvmCross.Platform): a working IoC container with constructor injection and the type-scanning helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Platform.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;

        bool CanResolve(Type type);

        T Resolve<T>() where T : class;

        object Resolve(Type type);

        bool TryResolve<T>(out T resolved) where T : class;

        bool TryResolve(Type type, out object resolved);

        T Create<T>() where T : class;

        object Create(Type type);

        T GetSingleton<T>() where T : class;

        object GetSingleton(Type type);

        void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom;

        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;

        void RegisterType(Type tFrom, Type tTo);

        void RegisterType(Type t, Func<object> constructor);

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        void RegisterSingleton(Type tInterface, object theObject);

        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

        void RegisterSingleton(Type tInterface, Func<object> theConstructor);

        T IoCConstruct<T>() where T : class;

        object IoCConstruct(Type type);

        void CallbackWhenRegistered<T>(Action<T> action) where T : class;

        void CallbackWhenRegistered(Type type, Action action);
    }

    /// <summary>
    /// The container behind <see cref="Mvx"/>. Registered services resolve by their registration; an unregistered
    /// concrete application class is constructed on each request. Constructors are chosen by the largest number of
    /// parameters that can all be supplied (registered services, constructible concrete classes, optional values).
    /// </summary>
    public class MvxSimpleIoCContainer : IMvxIoCProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, IResolver> _resolvers = new Dictionary<Type, IResolver>();
        private readonly Dictionary<Type, List<Action>> _waiters = new Dictionary<Type, List<Action>>();

        [ThreadStatic]
        private static HashSet<Type> _constructing;

        public static IMvxIoCProvider Instance { get; private set; }

        public static IMvxIoCProvider Initialize()
        {
            if (Instance == null)
            {
                Instance = new MvxSimpleIoCContainer();
            }

            return Instance;
        }

        /// <summary>
        /// Drops the current container so the next use starts an empty one (used between runs in one process).
        /// </summary>
        public static void Reset()
        {
            Instance = null;
        }

        private interface IResolver
        {
            object Resolve();

            bool IsSingleton { get; }
        }

        private sealed class SingletonResolver : IResolver
        {
            private readonly object _instance;

            public SingletonResolver(object instance)
            {
                _instance = instance;
            }

            public bool IsSingleton => true;

            public object Resolve() => _instance;
        }

        private sealed class LazySingletonResolver : IResolver
        {
            private readonly object _lock = new object();
            private Func<object> _constructor;
            private object _instance;
            private bool _constructing;

            public LazySingletonResolver(Func<object> constructor)
            {
                _constructor = constructor;
            }

            public bool IsSingleton => true;

            public object Resolve()
            {
                lock (_lock)
                {
                    if (_constructor != null)
                    {
                        if (_constructing)
                        {
                            throw new MvxIoCResolveException("A lazy singleton needs itself while being constructed");
                        }

                        _constructing = true;
                        try
                        {
                            _instance = _constructor();
                            _constructor = null;
                        }
                        finally
                        {
                            _constructing = false;
                        }
                    }

                    return _instance;
                }
            }
        }

        private sealed class DynamicResolver : IResolver
        {
            private readonly Func<object> _constructor;

            public DynamicResolver(Func<object> constructor)
            {
                _constructor = constructor;
            }

            public bool IsSingleton => false;

            public object Resolve() => _constructor();
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _resolvers.ContainsKey(type);
            }
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (TryResolve(type, out var resolved))
            {
                return resolved;
            }

            if (IsAutoConstructible(type))
            {
                return IoCConstruct(type);
            }

            throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var value);
            resolved = ok ? (T)value : null;
            return ok;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            IResolver resolver;
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out resolver);
            }

            if (resolver == null)
            {
                resolved = null;
                return false;
            }

            resolved = resolver.Resolve();
            return true;
        }

        public T Create<T>() where T : class => (T)Create(typeof(T));

        public object Create(Type type) => Resolve(type);

        public T GetSingleton<T>() where T : class => (T)GetSingleton(type: typeof(T));

        public object GetSingleton(Type type)
        {
            IResolver resolver;
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out resolver);
            }

            if (resolver == null || !resolver.IsSingleton)
            {
                throw new MvxIoCResolveException("No singleton registered for {0}", type.FullName);
            }

            return resolver.Resolve();
        }

        public void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), new DynamicResolver(() => constructor()));

        public void RegisterType(Type tFrom, Type tTo) => Register(tFrom, new DynamicResolver(() => IoCConstruct(tTo)));

        public void RegisterType(Type t, Func<object> constructor) => Register(t, new DynamicResolver(constructor));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => Register(typeof(TInterface), new SingletonResolver(theObject));

        public void RegisterSingleton(Type tInterface, object theObject) => Register(tInterface, new SingletonResolver(theObject));

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => Register(typeof(TInterface), new LazySingletonResolver(() => theConstructor()));

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
            => Register(tInterface, new LazySingletonResolver(theConstructor));

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new MvxIoCResolveException("Cannot construct abstract type {0}", type.FullName);
            }

            var constructing = _constructing ??= new HashSet<Type>();
            if (!constructing.Add(type))
            {
                throw new MvxIoCResolveException("Circular construction of {0}", type.FullName);
            }

            try
            {
                var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                    .OrderByDescending(c => c.GetParameters().Length);
                foreach (var constructor in constructors)
                {
                    var parameters = constructor.GetParameters();
                    if (!parameters.All(CanSupply))
                    {
                        continue;
                    }

                    var arguments = parameters.Select(Supply).ToArray();
                    try
                    {
                        return constructor.Invoke(arguments);
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        throw new MvxIoCResolveException(ex.InnerException, "Constructing {0} failed: {1}", type.FullName, ex.InnerException.Message);
                    }
                }

                if (type.IsValueType)
                {
                    return Activator.CreateInstance(type);
                }

                throw new MvxIoCResolveException("No constructor of {0} can be satisfied from the container", type.FullName);
            }
            finally
            {
                constructing.Remove(type);
            }
        }

        public void CallbackWhenRegistered<T>(Action<T> action) where T : class
            => CallbackWhenRegistered(typeof(T), () => action((T)Resolve(typeof(T))));

        public void CallbackWhenRegistered(Type type, Action action)
        {
            lock (_lock)
            {
                if (!_resolvers.ContainsKey(type))
                {
                    if (!_waiters.TryGetValue(type, out var list))
                    {
                        _waiters[type] = list = new List<Action>();
                    }

                    list.Add(action);
                    return;
                }
            }

            action();
        }

        private void Register(Type type, IResolver resolver)
        {
            List<Action> waiters;
            lock (_lock)
            {
                _resolvers[type] = resolver;
                if (_waiters.TryGetValue(type, out waiters))
                {
                    _waiters.Remove(type);
                }
            }

            if (waiters != null)
            {
                foreach (var waiter in waiters)
                {
                    waiter();
                }
            }
        }

        private bool CanSupply(ParameterInfo parameter)
        {
            return CanResolve(parameter.ParameterType)
                || parameter.HasDefaultValue
                || IsAutoConstructible(parameter.ParameterType);
        }

        private object Supply(ParameterInfo parameter)
        {
            if (TryResolve(parameter.ParameterType, out var resolved))
            {
                return resolved;
            }

            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }

            return IoCConstruct(parameter.ParameterType);
        }

        private static bool IsAutoConstructible(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters || type == typeof(string)
                || typeof(Delegate).IsAssignableFrom(type) || type.IsArray)
            {
                return false;
            }

            var ns = type.Namespace ?? string.Empty;
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal) || ns.StartsWith("Android", StringComparison.Ordinal)
                || ns.StartsWith("Java", StringComparison.Ordinal) || ns.StartsWith("Microsoft", StringComparison.Ordinal))
            {
                return false;
            }

            return type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0;
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }

        public Type ImplementationType { get; }
    }

    /// <summary>
    /// Type scanning helpers: ExceptionSafeGetTypes and the CreatableTypes().EndingWith(..).AsInterfaces().RegisterAs... chain.
    /// </summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> ExceptionSafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.ExceptionSafeGetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .Where(t => t.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<Type> StartingWith(this IEnumerable<Type> types, string startingWith)
            => types.Where(t => t.Name.StartsWith(startingWith, StringComparison.Ordinal));

        public static IEnumerable<Type> Containing(this IEnumerable<Type> types, string containing)
            => types.Where(t => t.Name.Contains(containing));

        public static IEnumerable<Type> InNamespace(this IEnumerable<Type> types, string namespaceBase)
            => types.Where(t => t.Namespace != null && t.Namespace.StartsWith(namespaceBase, StringComparison.Ordinal));

        public static IEnumerable<Type> WithAttribute(this IEnumerable<Type> types, Type attributeType)
            => types.Where(t => t.GetCustomAttributes(attributeType, true).Length > 0);

        public static IEnumerable<Type> WithAttribute<TAttribute>(this IEnumerable<Type> types) where TAttribute : Attribute
            => types.WithAttribute(typeof(TAttribute));

        public static IEnumerable<Type> Inherits(this IEnumerable<Type> types, Type baseType)
            => types.Where(baseType.IsAssignableFrom);

        public static IEnumerable<Type> Inherits<TBase>(this IEnumerable<Type> types) => types.Inherits(typeof(TBase));

        public static IEnumerable<Type> DoesNotInherit(this IEnumerable<Type> types, Type baseType)
            => types.Where(t => !baseType.IsAssignableFrom(t));

        public static IEnumerable<Type> DoesNotInherit<TBase>(this IEnumerable<Type> types) => types.DoesNotInherit(typeof(TBase));

        public static IEnumerable<Type> Except(this IEnumerable<Type> types, params Type[] except)
            => types.Where(t => !except.Contains(t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsTypes(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(new List<Type> { t }, t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types, params Type[] interfaces)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().Where(interfaces.Contains).ToList(), t));

        public static void RegisterAsSingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs.ToList())
            {
                if (pair.ServiceTypes.Count == 0)
                {
                    continue;
                }

                var instance = Mvx.IocConstruct(pair.ImplementationType);
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.RegisterSingleton(serviceType, instance);
                }
            }
        }

        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs.ToList())
            {
                if (pair.ServiceTypes.Count == 0)
                {
                    continue;
                }

                var implementationType = pair.ImplementationType;
                var gate = new object();
                object instance = null;
                Func<object> shared = () =>
                {
                    lock (gate)
                    {
                        return instance ??= Mvx.IocConstruct(implementationType);
                    }
                };
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.RegisterSingleton(serviceType, shared);
                }
            }
        }

        public static void RegisterAsDynamic(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs.ToList())
            {
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.RegisterType(serviceType, pair.ImplementationType);
                }
            }
        }
    }
}
