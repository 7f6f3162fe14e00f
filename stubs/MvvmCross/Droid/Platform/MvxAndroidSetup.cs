// Stand-in for MvvmCross 5's MvvmCross.Droid.Platform (MvvmCross.Droid): MvxAndroidSetup, its singleton, and the Android dispatchers it registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Binding.Droid;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Droid.Platform
{
    /// <summary>
    /// Android setup that runs IoC, platform services, plugins, the app, views, the view dispatcher
    /// and binding registration in one fixed order, plus a process-wide singleton that finds the
    /// app's Setup type by reflection and initializes it once. Later steps resolve services that
    /// earlier steps register: the views container needs the registered IMvxApplication, and
    /// binding registration needs the registries that DoRegistration adds. The library's setup
    /// registers many more platform services than these.
    /// </summary>
    public interface IMvxAndroidGlobals
    {
        Context ApplicationContext { get; }
    }

    public class MvxAndroidMainThreadDispatcher : MvxMainThreadDispatcher
    {
        private readonly Handler _handler = new Handler(Looper.MainLooper);

        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                ExceptionMaskedAction(action, maskExceptions);
            }
            else
            {
                _handler.Post(() => ExceptionMaskedAction(action, maskExceptions));
            }

            return true;
        }
    }

    public class MvxAndroidViewDispatcher : MvxViewDispatcher
    {
        public MvxAndroidViewDispatcher(IMvxAndroidViewPresenter presenter) : base(new MvxAndroidMainThreadDispatcher(), presenter) { }
    }

    // Initialize: IoC, first chance, platform services, plugins (the app's bootstraps), the app, views, view dispatcher, binding engine.
    public abstract class MvxAndroidSetup : IMvxAndroidGlobals
    {
        protected MvxAndroidSetup(Context applicationContext) => ApplicationContext = applicationContext;

        public Context ApplicationContext { get; }

        public virtual Assembly ExecutableAssembly => GetType().Assembly;

        public virtual void Initialize()
        {
            InitializePrimary();
            InitializeSecondary();
        }

        public virtual void InitializePrimary()
        {
            InitializeIoC();
            InitializeFirstChance();
            InitializeDebugServices();
            InitializePlatformServices();
        }

        public virtual void InitializeSecondary()
        {
            var pluginManager = InitializePluginFramework();
            InitializeApp(pluginManager);
            InitializeViewsContainer();
            InitializeViewDispatcher();
            InitializeLastChance();
        }

        protected virtual void InitializeIoC() => MvxSimpleIoCContainer.Initialize();

        protected virtual void InitializeFirstChance() { }

        protected virtual void InitializeDebugServices()
        {
            var trace = CreateDebugTrace();
            if (trace != null)
            {
                MvxTrace.Sink = trace;
                Mvx.RegisterSingleton(trace);
            }
        }

        protected virtual IMvxTrace CreateDebugTrace() => null;

        protected virtual void InitializePlatformServices()
        {
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
            Mvx.RegisterSingleton<IMvxViewModelLoader>(CreateViewModelLoader());
        }

        protected virtual IMvxViewModelLoader CreateViewModelLoader() => new MvxViewModelLoader();

        protected virtual IMvxPluginManager InitializePluginFramework()
        {
            var pluginManager = new MvxPluginManager("Droid", typeof(MvxAndroidSetup).Assembly);
            Mvx.RegisterSingleton<IMvxPluginManager>(pluginManager);
            LoadPlugins(pluginManager);
            return pluginManager;
        }

        protected virtual void LoadPlugins(IMvxPluginManager pluginManager) => new MvxBootstrapRunner().Run(ExecutableAssembly);

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeApp(IMvxPluginManager pluginManager)
        {
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.LoadPlugins(pluginManager);
            app.Initialize();
        }

        protected virtual Assembly[] GetViewAssemblies() => new[] { GetType().Assembly };

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => GetViewAssemblies();

        protected virtual Assembly[] GetViewModelAssemblies() => new[] { Mvx.Resolve<IMvxApplication>().GetType().Assembly };

        protected virtual void InitializeViewsContainer() => Mvx.RegisterSingleton(new MvxAndroidViewsContainer(AndroidViewAssemblies.Concat(GetViewAssemblies()), GetViewModelAssemblies()));

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter();

        protected virtual void InitializeViewDispatcher()
        {
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new MvxAndroidViewDispatcher(presenter));
        }

        protected virtual void InitializeLastChance() => InitializeBindingBuilder();

        protected virtual void InitializeBindingBuilder()
        {
            var bindingBuilder = CreateBindingBuilder();
            bindingBuilder.DoRegistration();
            FillTargetFactories(Mvx.Resolve<IMvxTargetBindingFactoryRegistry>());
            FillValueConverters(Mvx.Resolve<IMvxValueConverterRegistry>());
            FillValueCombiners(Mvx.Resolve<IMvxValueCombinerRegistry>());
        }

        protected virtual MvxAndroidBindingBuilder CreateBindingBuilder() => new MvxAndroidBindingBuilder();

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }

        protected virtual void FillValueCombiners(IMvxValueCombinerRegistry registry) { }

        protected virtual IEnumerable<Assembly> ValueConverterAssemblies => GetViewModelAssemblies().Concat(GetViewAssemblies()).Distinct();

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry) => registry.Fill(ValueConverterAssemblies);
    }

    // Finds the app's type named "Setup" and initializes it once; a new application context (a new run in the same process) starts afresh.
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Lock = new object();
        private static MvxAndroidSetupSingleton _instance;
        private bool _initialized;

        protected MvxAndroidSetupSingleton(MvxAndroidSetup setup) => Setup = setup;

        public MvxAndroidSetup Setup { get; }

        /// <summary>
        /// This singleton has no splash-screen path, unlike the library's, which also initializes
        /// from a splash screen activity. A changed application context resets the IoC container
        /// and builds a new Setup.
        /// </summary>
        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Lock)
            {
                if (_instance == null || !ReferenceEquals(_instance.Setup.ApplicationContext, applicationContext))
                {
                    MvxSimpleIoCContainer.Reset();
                    var setupType = FindSetupType(applicationContext);
                    var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType, applicationContext);
                    _instance = new MvxAndroidSetupSingleton(setup);
                }

                return _instance;
            }
        }

        public virtual void EnsureInitialized()
        {
            lock (Lock)
            {
                if (_initialized)
                {
                    return;
                }
                _initialized = true;
                Setup.Initialize();
            }
        }

        private static Type FindSetupType(Context applicationContext)
        {
            var appAssembly = applicationContext?.GetType().Assembly;
            var setupType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.ExceptionSafeGetTypes())
                .Where(t => t.Name == "Setup" && !t.IsAbstract && typeof(MvxAndroidSetup).IsAssignableFrom(t))
                .OrderBy(t => t.Assembly == appAssembly ? 0 : 1)
                .FirstOrDefault();
            if (setupType == null)
            {
                throw new InvalidOperationException("No type named Setup deriving from MvxAndroidSetup is loaded");
            }

            return setupType;
        }
    }
}
