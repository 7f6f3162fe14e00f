// Stand-in for MvvmCross 5's MvvmCross.Droid.Platform (MvvmCross.Droid): MvxAndroidSetup, its singleton, and the Android dispatchers it registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Binders;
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
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }

        Assembly ExecutableAssembly { get; }

        Context ApplicationContext { get; }
    }

    /// <summary>
    /// Runs work on the main looper: at once when called on it, posted otherwise.
    /// </summary>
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

    /// <summary>
    /// Hands view model requests and closes to the registered Android presenter, on the main thread.
    /// </summary>
    public class MvxAndroidViewDispatcher : MvxViewDispatcher
    {
        public MvxAndroidViewDispatcher(IMvxAndroidViewPresenter presenter)
            : base(new MvxAndroidMainThreadDispatcher(), presenter)
        {
        }
    }

    /// <summary>
    /// Sets the app up once: IoC, Android services, plugins, the app and its start, the binding engine. Each step is overridable.
    /// </summary>
    public abstract class MvxAndroidSetup : IMvxAndroidGlobals
    {
        private readonly Context _applicationContext;

        protected MvxAndroidSetup(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        public Context ApplicationContext => _applicationContext;

        public virtual string ExecutableNamespace => GetType().Namespace;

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

        protected virtual void InitializeIoC()
        {
            MvxSimpleIoCContainer.Initialize();
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializeDebugServices()
        {
            var trace = CreateDebugTrace();
            if (trace != null)
            {
                MvxTrace.Sink = trace;
                Mvx.RegisterSingleton(trace);
            }
        }

        protected virtual IMvxTrace CreateDebugTrace()
        {
            return null;
        }

        protected virtual void InitializePlatformServices()
        {
            Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
            Mvx.RegisterSingleton<IMvxViewModelLoader>(CreateViewModelLoader());
        }

        protected virtual IMvxViewModelLoader CreateViewModelLoader()
        {
            return new MvxViewModelLoader();
        }

        protected virtual IMvxPluginManager InitializePluginFramework()
        {
            var pluginManager = new MvxPluginManager("Droid", typeof(MvxAndroidSetup).Assembly);
            Mvx.RegisterSingleton<IMvxPluginManager>(pluginManager);
            LoadPlugins(pluginManager);
            return pluginManager;
        }

        /// <summary>
        /// Runs the app's plugin bootstraps (its IMvxBootstrapAction types).
        /// </summary>
        protected virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
            new MvxBootstrapRunner().Run(ExecutableAssembly);
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeApp(IMvxPluginManager pluginManager)
        {
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.LoadPlugins(pluginManager);
            app.Initialize();
        }

        protected virtual Assembly[] GetViewAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => GetViewAssemblies();

        protected virtual Assembly[] GetViewModelAssemblies()
        {
            return new[] { Mvx.Resolve<IMvxApplication>().GetType().Assembly };
        }

        protected virtual void InitializeViewsContainer()
        {
            Mvx.RegisterSingleton(new MvxAndroidViewsContainer(AndroidViewAssemblies.Concat(GetViewAssemblies()), GetViewModelAssemblies()));
        }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter();
        }

        protected virtual void InitializeViewDispatcher()
        {
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new MvxAndroidViewDispatcher(presenter));
        }

        protected virtual void InitializeLastChance()
        {
            InitializeBindingBuilder();
        }

        protected virtual void InitializeBindingBuilder()
        {
            var bindingBuilder = CreateBindingBuilder();
            bindingBuilder.DoRegistration();
            FillTargetFactories(Mvx.Resolve<IMvxTargetBindingFactoryRegistry>());
            FillValueConverters(Mvx.Resolve<IMvxValueConverterRegistry>());
            FillValueCombiners(Mvx.Resolve<IMvxValueCombinerRegistry>());
        }

        protected virtual MvxAndroidBindingBuilder CreateBindingBuilder()
        {
            return new MvxAndroidBindingBuilder();
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        protected virtual void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
        }

        protected virtual List<Type> ValueConverterHolders => new List<Type>();

        protected virtual IEnumerable<Assembly> ValueConverterAssemblies => GetViewModelAssemblies().Concat(GetViewAssemblies()).Distinct();

        /// <summary>
        /// Registers every converter of ValueConverterAssemblies that has a parameterless constructor (named without "Mvx"
        /// and "ValueConverter"), then ValueConverterHolders: a converter type itself, or a type whose public static fields
        /// hold converters (named as the field).
        /// </summary>
        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            registry.Fill(ValueConverterAssemblies);
            foreach (var holder in ValueConverterHolders)
            {
                if (typeof(IMvxValueConverter).IsAssignableFrom(holder) && !holder.IsAbstract)
                {
                    registry.AddOrOverwrite(MvxValueConverterRegistryFiller.FindName(holder), (IMvxValueConverter)Activator.CreateInstance(holder));
                    continue;
                }

                foreach (var field in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.GetValue(null) is IMvxValueConverter converter)
                    {
                        registry.AddOrOverwrite(field.Name, converter);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the app's type named "Setup" (an MvxAndroidSetup), constructs it with the application context and initializes it once.
    /// A new application context (a new run of the app in the same process) starts a new setup over a new IoC container.
    /// </summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Lock = new object();
        private static MvxAndroidSetupSingleton _instance;
        private readonly MvxAndroidSetup _setup;
        private bool _initialized;

        protected MvxAndroidSetupSingleton(MvxAndroidSetup setup)
        {
            _setup = setup;
        }

        public MvxAndroidSetup Setup => _setup;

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
                _setup.Initialize();
            }
        }

        /// <summary>
        /// The Setup of the application's own assembly wins over one elsewhere.
        /// </summary>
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
