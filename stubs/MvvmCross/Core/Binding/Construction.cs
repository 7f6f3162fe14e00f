// Stand-in for MvvmCross 5's MvvmCross.Binding.Bindings.Target.Construction: the registry that creates target bindings by view type and name, with reflection conventions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactory
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public class MvxTypeAndNamePair
    {
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }

        public string Name { get; }
    }

    public interface IMvxPluginTargetBindingFactory : IMvxTargetBindingFactory
    {
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }
    }

    public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
    {
        void AddOrOverwrite(Type type, string name, IMvxTargetBindingFactory factory);

        void AddOrOverwrite(IMvxPluginTargetBindingFactory factory);

        /// <summary>
        /// Names the event that tells a reflection-bound property of that view type changed (makes it two-way).
        /// </summary>
        void RegisterPropertyChangedEvent(Type type, string propertyName, string eventName);
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory
        where TTarget : class
    {
        private readonly string _targetFakePropertyName;
        private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _targetFakePropertyName = targetFakePropertyName;
            _targetBindingCreator = targetBindingCreator;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes
        {
            get
            {
                yield return new MvxTypeAndNamePair(typeof(TTarget), _targetFakePropertyName);
            }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            var castTarget = target as TTarget;
            if (castTarget == null)
            {
                Mvx.Warning("Custom binding {0} needs a {1}, got {2}", _targetFakePropertyName, typeof(TTarget).Name, target?.GetType().Name);
                return null;
            }

            return _targetBindingCreator(castTarget);
        }
    }

    public class MvxSimplePropertyInfoTargetBindingFactory : IMvxPluginTargetBindingFactory
    {
        private readonly Type _bindingType;
        private readonly Type _targetType;
        private readonly string _targetName;

        public MvxSimplePropertyInfoTargetBindingFactory(Type bindingType, Type targetType, string targetName)
        {
            _bindingType = bindingType;
            _targetType = targetType;
            _targetName = targetName;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes
        {
            get
            {
                yield return new MvxTypeAndNamePair(_targetType, _targetName);
            }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            var property = MvxTargetBindingFactoryRegistry.FindProperty(target.GetType(), targetName);
            return property == null ? null : (IMvxTargetBinding)Activator.CreateInstance(_bindingType, target, property);
        }
    }

    /// <summary>
    /// Finds a factory registered for (the target's type, a base type or an interface of it; name), most specific type
    /// first. Without one: a public property of that name (reflection binding), else an event of that name bound to an
    /// ICommand.
    /// </summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly object _lock = new object();
        private readonly Dictionary<(Type, string), IMvxTargetBindingFactory> _factories = new Dictionary<(Type, string), IMvxTargetBindingFactory>();
        private readonly Dictionary<(Type, string), string> _changedEvents = new Dictionary<(Type, string), string>();

        public void AddOrOverwrite(Type type, string name, IMvxTargetBindingFactory factory)
        {
            lock (_lock)
            {
                _factories[(type, name)] = factory;
            }
        }

        public void AddOrOverwrite(IMvxPluginTargetBindingFactory factory)
        {
            foreach (var pair in factory.SupportedTypes)
            {
                AddOrOverwrite(pair.Type, pair.Name, factory);
            }
        }

        public void RegisterPropertyChangedEvent(Type type, string propertyName, string eventName)
        {
            lock (_lock)
            {
                _changedEvents[(type, propertyName)] = eventName;
            }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (target == null || string.IsNullOrEmpty(targetName))
            {
                return null;
            }

            var targetType = target.GetType();
            var factory = FindFactory(targetType, targetName);
            if (factory != null)
            {
                var binding = factory.CreateBinding(target, targetName);
                if (binding != null)
                {
                    return binding;
                }
            }

            return CreateReflectionBasedBinding(target, targetName);
        }

        protected virtual IMvxTargetBinding CreateReflectionBasedBinding(object target, string targetName)
        {
            var targetType = target.GetType();
            var property = FindProperty(targetType, targetName);
            if (property != null && property.CanWrite)
            {
                return new MvxPropertyInfoTargetBinding(target, property, FindChangedEvent(targetType, targetName));
            }

            var eventInfo = targetType.GetEvent(targetName, BindingFlags.Public | BindingFlags.Instance);
            if (eventInfo != null)
            {
                return new MvxEventHandlerEventInfoTargetBinding(target, eventInfo);
            }

            if (property != null)
            {
                return new MvxPropertyInfoTargetBinding(target, property, FindChangedEvent(targetType, targetName));
            }

            Mvx.Warning("No target binding for '{0}' on {1}", targetName, targetType.FullName);
            return null;
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<(Type, string), PropertyInfo> PropertyCache =
            new System.Collections.Concurrent.ConcurrentDictionary<(Type, string), PropertyInfo>();

        /// <summary>
        /// The public instance property of that name; with hidden ("new") properties, the most derived one.
        /// </summary>
        public static PropertyInfo FindProperty(Type type, string name)
            => PropertyCache.GetOrAdd((type, name), key => FindPropertyUncached(key.Item1, key.Item2));

        private static PropertyInfo FindPropertyUncached(Type type, string name)
        {
            PropertyInfo best = null;
            var bestDepth = int.MaxValue;
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.Name != name || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var depth = Depth(type, property.DeclaringType);
                if (depth < bestDepth)
                {
                    best = property;
                    bestDepth = depth;
                }
            }

            return best;
        }

        private static int Depth(Type type, Type declaringType)
        {
            var depth = 0;
            for (var t = type; t != null; t = t.BaseType, depth++)
            {
                if (t == declaringType)
                {
                    return depth;
                }
            }

            return int.MaxValue - 1;
        }

        private string FindChangedEvent(Type targetType, string propertyName)
        {
            lock (_lock)
            {
                foreach (var type in TypeAndAncestors(targetType))
                {
                    if (_changedEvents.TryGetValue((type, propertyName), out var eventName))
                    {
                        return eventName;
                    }
                }
            }

            return null;
        }

        private IMvxTargetBindingFactory FindFactory(Type targetType, string name)
        {
            lock (_lock)
            {
                foreach (var type in TypeAndAncestors(targetType))
                {
                    if (_factories.TryGetValue((type, name), out var factory))
                    {
                        return factory;
                    }
                }
            }

            return null;
        }

        private static IEnumerable<Type> TypeAndAncestors(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                yield return t;
            }

            foreach (var i in type.GetInterfaces())
            {
                yield return i;
            }
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string customName,
            Func<TView, IMvxTargetBinding> creator)
            where TView : class
        {
            registry.AddOrOverwrite(new MvxCustomBindingFactory<TView>(customName, creator));
        }

        public static void RegisterPropertyInfoBindingFactory(this IMvxTargetBindingFactoryRegistry registry, Type bindingType, Type targetType,
            string targetName)
        {
            registry.AddOrOverwrite(new MvxSimplePropertyInfoTargetBindingFactory(bindingType, targetType, targetName));
        }
    }
}
