// Stand-in for MvvmCross 5's MvvmCross.Platform.IoC (MvvmCross.Platform): the IoC container with constructor injection, singletons and lazy singletons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.IoC
{
    // Unregistered concrete app classes are constructed on request; the constructor with the most parameters that can all be supplied wins.
    public class MvxSimpleIoCContainer
    {
        private static MvxSimpleIoCContainer _instance;
        [ThreadStatic]
        private static HashSet<Type> _constructing;
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, List<Action>> _waiters = new Dictionary<Type, List<Action>>();

        public static MvxSimpleIoCContainer Initialize() => _instance = _instance ?? new MvxSimpleIoCContainer();

        public static void Reset() => _instance = null;

        public bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _resolvers.ContainsKey(type);
            }
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out resolver);
            }

            resolved = resolver?.Invoke();
            return resolver != null;
        }

        /// <summary>
        /// For a type that was never registered, MvvmCross 5's Resolve throws an
        /// MvxIoCResolveException instead of constructing it.
        /// </summary>
        public object Resolve(Type type)
            => TryResolve(type, out var resolved) ? resolved
                : IsConstructible(type) ? IoCConstruct(type) : throw new InvalidOperationException("Cannot resolve " + type.FullName);

        public void RegisterLazy(Type type, Func<object> constructor)
        {
            var gate = new object();
            object instance = null;
            var building = false;
            Register(type, () =>
            {
                lock (gate)
                {
                    if (constructor != null)
                    {
                        if (building)
                        {
                            throw new InvalidOperationException(type.FullName + " needs itself while being constructed");
                        }

                        building = true;
                        try
                        {
                            instance = constructor();
                            constructor = null;
                        }
                        finally
                        {
                            building = false;
                        }
                    }

                    return instance;
                }
            });
        }

        public void Register(Type type, Func<object> resolver)
        {
            List<Action> waiters;
            lock (_lock)
            {
                _resolvers[type] = resolver;
                _waiters.Remove(type, out waiters);
            }

            waiters?.ForEach(w => w());
        }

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

        public object IoCConstruct(Type type)
        {
            var constructing = _constructing = _constructing ?? new HashSet<Type>();
            if (!constructing.Add(type))
            {
                throw new InvalidOperationException("Circular construction of " + type.FullName);
            }

            try
            {
                var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue || IsConstructible(p.ParameterType)))
                    ?? throw new InvalidOperationException("No constructor of " + type.FullName + " can be satisfied");
                var arguments = constructor.GetParameters()
                    .Select(p => TryResolve(p.ParameterType, out var value) ? value : p.HasDefaultValue ? p.DefaultValue : IoCConstruct(p.ParameterType))
                    .ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    throw new InvalidOperationException("Constructing " + type.FullName + " failed: " + ex.InnerException.Message, ex.InnerException);
                }
            }
            finally
            {
                constructing.Remove(type);
            }
        }

        private static bool IsConstructible(Type type)
        {
            var ns = type.Namespace ?? string.Empty;
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(type)
                && !new[] { "System", "Android", "Java", "Microsoft" }.Any(p => ns == p || ns.StartsWith(p + ".", StringComparison.Ordinal))
                && type.GetConstructors().Length > 0;
        }
    }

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
    }
}
