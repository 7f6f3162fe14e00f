// Stand-in for MvvmCross 5's MvvmCross.Platform.Plugins: plugin loaders, the plugin manager and the bootstrap actions that load plugins at start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public interface IMvxPluginManager
    {
        void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader;

        void EnsurePlatformAdaptionLoaded<TLoader>() where TLoader : IMvxPluginLoader;
    }

    // A platform adaption is the IMvxPlugin named "<loader namespace>.<platform name>.Plugin" (e.g. MvvmCross.Plugins.File.Droid.Plugin).
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly HashSet<Type> _loaded = new HashSet<Type>();
        private readonly string _platformName;
        private readonly Assembly[] _platformAssemblies;

        public MvxPluginManager(string platformName = null, params Assembly[] platformAssemblies)
        {
            _platformName = platformName;
            _platformAssemblies = platformAssemblies;
        }

        public void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader
        {
            if (Add(typeof(TLoader)))
            {
                var instance = typeof(TLoader).GetField("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
                ((IMvxPluginLoader)(instance ?? Activator.CreateInstance(typeof(TLoader)))).EnsureLoaded();
            }
        }

        public void EnsurePlatformAdaptionLoaded<TLoader>() where TLoader : IMvxPluginLoader
        {
            var name = typeof(TLoader).Namespace + "." + _platformName + ".Plugin";
            // This stub returns quietly when no platform name was given or no matching type is
            // found. MvvmCross's EnsurePlatformAdaptionLoaded throws when the adaption cannot be
            // loaded, and leaves the quiet case to TryEnsurePlatformAdaptionLoaded.
            var type = _platformName == null ? null : _platformAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null && typeof(IMvxPlugin).IsAssignableFrom(t));
            if (type != null && Add(type))
            {
                ((IMvxPlugin)Mvx.IocConstruct(type)).Load();
            }
        }

        private bool Add(Type type)
        {
            lock (_loaded)
            {
                return _loaded.Add(type);
            }
        }
    }

    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public class MvxPluginBootstrapAction<TPluginLoader> : IMvxBootstrapAction where TPluginLoader : IMvxPluginLoader
    {
        public virtual void Run()
        {
            if (!Mvx.CanResolve<IMvxPluginManager>())
            {
                Mvx.RegisterSingleton<IMvxPluginManager>(new MvxPluginManager());
            }

            Mvx.Resolve<IMvxPluginManager>().EnsurePluginLoaded<TPluginLoader>();
        }
    }

    public class MvxBootstrapRunner
    {
        public virtual void Run(Assembly assembly)
        {
            var types = assembly.ExceptionSafeGetTypes()
                .Where(t => !t.IsAbstract && typeof(IMvxBootstrapAction).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
            foreach (var type in types)
            {
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
            }
        }
    }
}
