// Stand-in for MvvmCross 5's MvvmCross.Binding.Bindings.Target.Construction: the registry that creates target bindings by view type and name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);

        void AddOrOverwrite(Type type, string name, Func<object, IMvxTargetBinding> factory);
    }

    // Factories registered for the target's type, a base type or an interface (most specific first); else a public property of that name, else an event.
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private static readonly ConcurrentDictionary<(Type, string), PropertyInfo> Properties = new ConcurrentDictionary<(Type, string), PropertyInfo>();
        private readonly ConcurrentDictionary<(Type, string), Func<object, IMvxTargetBinding>> _factories = new ConcurrentDictionary<(Type, string), Func<object, IMvxTargetBinding>>();

        public void AddOrOverwrite(Type type, string name, Func<object, IMvxTargetBinding> factory) => _factories[(type, name)] = factory;

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            var type = target.GetType();
            var ancestors = new List<Type>();
            for (var t = type; t != null; t = t.BaseType)
            {
                ancestors.Add(t);
            }

            var factory = ancestors.Concat(type.GetInterfaces()).Select(t => _factories.TryGetValue((t, targetName), out var f) ? f : null).FirstOrDefault(f => f != null);
            if (factory != null)
            {
                return factory(target);
            }

            var property = FindProperty(type, targetName);
            var targetEvent = type.GetEvent(targetName);
            if (property != null && (property.CanWrite || targetEvent == null))
            {
                return new MvxPropertyInfoTargetBinding(target, property);
            }

            if (targetEvent != null)
            {
                return new MvxEventInfoTargetBinding(target, targetEvent);
            }

            // When nothing matches, this stub returns null. MvvmCross's registry reports the
            // failure through a TryCreateBinding method that returns false.
            Mvx.Warning("No target binding for '{0}' on {1}", targetName, type.FullName);
            return null;
        }

        // The public instance property of that name; of hidden ("new") ones, the most derived.
        public static PropertyInfo FindProperty(Type type, string name)
            => Properties.GetOrAdd((type, name), key => key.Item1.GetProperties().Where(p => p.Name == key.Item2 && p.GetIndexParameters().Length == 0)
                .OrderBy(p => Depth(key.Item1, p.DeclaringType)).FirstOrDefault());

        private static int Depth(Type type, Type declaringType)
        {
            var depth = 0;
            for (var t = type; t != null && t != declaringType; t = t.BaseType)
            {
                depth++;
            }

            return depth;
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string name, Func<TView, IMvxTargetBinding> creator)
            where TView : class
            => registry.AddOrOverwrite(typeof(TView), name, target => creator((TView)target));
    }
}
