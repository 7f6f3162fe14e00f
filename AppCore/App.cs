using AppCore.Localizations;
using AppCore.Logging;
using AppCore.Presentation;
using AppCore.Services;
using AppCore.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using OloApiClient;

namespace AppCore
{
    /// <summary>
    /// The app's MvvmCross application: registers the core services and starts at the home screen.
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            base.Initialize();

            Mvx.RegisterSingleton<IMvxTextProvider>(new AppTextProvider());
            if (!Mvx.CanResolve<IMvxLanguageBinder>())
            {
                Mvx.RegisterSingleton<IMvxLanguageBinder>(new AppLanguageBinder());
            }

            if (!Mvx.CanResolve<IAdaFocusSetter>())
            {
                Mvx.LazyConstructAndRegisterSingleton<IAdaFocusSetter, AdaFocusSetter>();
            }

            Mvx.LazyConstructAndRegisterSingleton<ILogger, Logger>();
            Mvx.LazyConstructAndRegisterSingleton<IAnalyticsDispatcher, AnalyticsDispatcher>();
            Mvx.LazyConstructAndRegisterSingleton<ViewModelRequestBroker, ViewModelRequestBroker>();

            // The client is made at first use, so the platform's HTTP handler may be registered
            // after the app is initialized.
            Mvx.LazyConstructAndRegisterSingleton<IOloClient>(ApiClientFactory.Create);
            Mvx.LazyConstructAndRegisterSingleton<IStateManager, StateManager>();

            Mvx.CallbackWhenRegistered<IMvxValueConverterRegistry>(registry => registry.Fill(typeof(App).Assembly));

            RegisterAppStart<HomeViewModel>();
        }
    }
}
