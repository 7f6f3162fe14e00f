// Stand-in for MvvmCross 5's MvvmCross.Platform.Plugins (MvvmCross.Platform): plugin loaders, the plugin manager and the bootstrap actions that load plugins at start.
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

    public interface IMvxPluginConfiguration
    {
    }

    public interface IMvxConfigurablePluginLoader : IMvxPluginLoader
    {
        void Configure(IMvxPluginConfiguration configuration);
    }

    public interface IMvxPluginManager
    {
        Func<Type, IMvxPluginConfiguration> ConfigurationSource { get; set; }

        IEnumerable<Type> LoadedPlugins { get; }

        bool IsPluginLoaded<T>() where T : IMvxPluginLoader;

        void EnsurePluginLoaded<TType>();

        void EnsurePluginLoaded(Type type);

        void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader;

        bool TryEnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader;
    }

    /// <summary>
    /// Loads plugins through their PluginLoader (its static Instance, or a new one). A platform adaption is the class
    /// named "Plugin" in the namespace "&lt;loader namespace&gt;.&lt;PlatformName&gt;" (e.g. MvvmCross.Plugins.File.Droid.Plugin)
    /// found in <see cref="PlatformAssemblies"/> or any loaded assembly.
    /// </summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly object _lock = new object();
        private readonly List<Type> _loaded = new List<Type>();
        private readonly HashSet<Type> _loadedAdaptions = new HashSet<Type>();

        public MvxPluginManager(string platformName = null, params Assembly[] platformAssemblies)
        {
            PlatformName = platformName;
            PlatformAssemblies = platformAssemblies?.ToList() ?? new List<Assembly>();
        }

        public string PlatformName { get; set; }

        public List<Assembly> PlatformAssemblies { get; }

        public Func<Type, IMvxPluginConfiguration> ConfigurationSource { get; set; }

        public IEnumerable<Type> LoadedPlugins
        {
            get
            {
                lock (_lock)
                {
                    return _loaded.ToList();
                }
            }
        }

        public bool IsPluginLoaded<T>() where T : IMvxPluginLoader
        {
            lock (_lock)
            {
                return _loaded.Contains(typeof(T));
            }
        }

        public void EnsurePluginLoaded<TType>() => EnsurePluginLoaded(typeof(TType));

        public void EnsurePluginLoaded(Type type)
        {
            lock (_lock)
            {
                if (_loaded.Contains(type))
                {
                    return;
                }

                _loaded.Add(type);
            }

            var loader = GetLoader(type);
            if (loader is IMvxConfigurablePluginLoader configurable)
            {
                configurable.Configure(ConfigurationSource?.Invoke(type));
            }

            loader.EnsureLoaded();
        }

        public void EnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader
        {
            if (!TryEnsurePlatformAdaptionLoaded<T>())
            {
                Mvx.Trace("No {0} platform adaption for plugin {1}", PlatformName ?? "(none)", typeof(T).Namespace);
            }
        }

        public bool TryEnsurePlatformAdaptionLoaded<T>() where T : IMvxPluginLoader
        {
            lock (_lock)
            {
                if (_loadedAdaptions.Contains(typeof(T)))
                {
                    return true;
                }
            }

            if (string.IsNullOrEmpty(PlatformName))
            {
                return false;
            }

            var fullName = typeof(T).Namespace + "." + PlatformName + ".Plugin";
            var pluginType = PlatformAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Select(a => a.GetType(fullName, false))
                .FirstOrDefault(t => t != null && typeof(IMvxPlugin).IsAssignableFrom(t));
            if (pluginType == null)
            {
                return false;
            }

            lock (_lock)
            {
                if (!_loadedAdaptions.Add(typeof(T)))
                {
                    return true;
                }
            }

            var plugin = (IMvxPlugin)Mvx.IocConstruct(pluginType);
            plugin.Load();
            return true;
        }

        private static IMvxPluginLoader GetLoader(Type type)
        {
            var instanceField = type.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
            if (instanceField?.GetValue(null) is IMvxPluginLoader instance)
            {
                return instance;
            }

            var instanceProperty = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
            if (instanceProperty?.GetValue(null) is IMvxPluginLoader propertyInstance)
            {
                return propertyInstance;
            }

            return (IMvxPluginLoader)Activator.CreateInstance(type);
        }
    }

    public interface IMvxBootstrapAction
    {
        void Run();
    }

    /// <summary>
    /// A bootstrap file's base: running it loads the plugin of TPluginLoader through the registered plugin manager
    /// (a default manager is registered when there is none).
    /// </summary>
    public class MvxPluginBootstrapAction<TPluginLoader> : IMvxBootstrapAction
        where TPluginLoader : IMvxPluginLoader
    {
        public virtual void Run()
        {
            if (!Mvx.CanResolve<IMvxPluginManager>())
            {
                Mvx.RegisterSingleton<IMvxPluginManager>(new MvxPluginManager());
            }

            Load(Mvx.Resolve<IMvxPluginManager>());
        }

        protected virtual void Load(IMvxPluginManager manager)
        {
            manager.EnsurePluginLoaded<TPluginLoader>();
        }
    }

    /// <summary>
    /// Runs every public non-abstract IMvxBootstrapAction of an assembly.
    /// </summary>
    public class MvxBootstrapRunner
    {
        public virtual void Run(Assembly assembly)
        {
            var types = assembly.CreatableTypes()
                .Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t))
                .Where(t => t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
            foreach (var type in types)
            {
                try
                {
                    ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
                }
                catch (Exception ex)
                {
                    Mvx.Error("Bootstrap {0} failed: {1}", type.FullName, ex);
                }
            }
        }
    }
}
