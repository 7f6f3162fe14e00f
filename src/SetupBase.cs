/*
 * Shared Android setup that brands derive from, supplying their configuration through
 * GetConfiguration. InitializeFirstChance registers the platform services in the MvvmCross
 * container. The presenter, the binding builder, the value converter assemblies and the custom
 * target bindings come from the other overrides. The converter registration resolves services
 * registered in InitializeFirstChance, so it depends on MvvmCross calling that method first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCore.Configuration;
using AppCore.Instrumentation;
using AppCore.Instrumentation.Diagnostics;
using AppCore.Logging;
using AppCore.Presentation;
using AppCore.Services;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Binding;
using AppCoreUI.Droid.Configuration;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Converters;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Instrumentation;
using AppCoreUI.Droid.Logging;
using AppCoreUI.Shared;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace AppCoreUI.Droid
{
    /// <summary>
    /// The setup every brand shares: registers the platform services, the presenter, the bindings and the
    /// brand's configuration, and creates the core app.
    /// </summary>
    public abstract class SetupBase : MvxAndroidSetup
    {
        protected SetupBase(Context applicationContext) : base(applicationContext)
        {
        }

        /// <summary>
        /// Each brand supplies its configuration here. It is registered as the IAppConfiguration
        /// singleton, and the RestaurantCombo converter depends on it.
        /// </summary>
        protected abstract AppConfigBase GetConfiguration();

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        /// <summary>
        /// The base call runs first, and these registrations follow it.
        /// </summary>
        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();

            // GetConfiguration is called once, and that one instance serves every later resolve.
            Mvx.RegisterSingleton<IAppConfiguration>(GetConfiguration());
            Mvx.RegisterSingleton<IHttpMessageHandler>(new AndroidHttpClientHandler());
            // Lazy registrations build their type on first resolve and fill constructor parameters
            // from the container. The direct registrations below build their instance at once,
            // several with ApplicationContext.
            Mvx.LazyConstructAndRegisterSingleton<IAccessibilityManager, AndroidAccessibilityManager>();
            Mvx.LazyConstructAndRegisterSingleton<IStackTraceProvider, StackTraceProvider>();
            Mvx.LazyConstructAndRegisterSingleton<IAlertDialogService, AlertDialogService>();
            Mvx.LazyConstructAndRegisterSingleton<IDialogInputService, DialogInputService>();
            Mvx.LazyConstructAndRegisterSingleton<IFeedbackDataProvider, FeedbackDataProvider>();
            Mvx.LazyConstructAndRegisterSingleton<IFragmentTypeLookup, FragmentTypeLookup>();
            Mvx.RegisterSingleton<IGeocoder>(new Geocoder(ApplicationContext));
            Mvx.RegisterSingleton<ILocationPermission>(new LocationPermission());
            Mvx.RegisterSingleton<IAnalyticsEngine>(new FirebaseEngine(ApplicationContext));
            Mvx.LazyConstructAndRegisterSingleton<IErrorStore, RaygunErrorStore>();

            // The same display instance backs both the interface registration and the
            // LoadingIndicator. Indicators shown through either one are therefore reported by
            // both.
            var loadingIndicatorDisplay = new LoadingIndicatorDisplay();
            Mvx.RegisterSingleton<ILoadingIndicatorDisplay>(loadingIndicatorDisplay);
            Mvx.RegisterSingleton(new LoadingIndicator(loadingIndicatorDisplay));
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // IocConstruct lets the container fill the presenter's constructor. The presenter is
            // also registered as IPresenter, so that interface resolves to the instance MvvmCross
            // uses for navigation.
            var presenter = Mvx.IocConstruct<Presenter>();
            Mvx.RegisterSingleton<IPresenter>(presenter);
            return presenter;
        }

        protected override MvxAndroidBindingBuilder CreateBindingBuilder()
        {
            // This builder replaces the default Android binding builder.
            return new OloAndroidBindingBuilder();
        }

        /// <summary>
        /// MvvmCross scans these assemblies for value converters. Distinct keeps an assembly from
        /// being scanned twice when the base list already contains it.
        /// </summary>
        protected override IEnumerable<Assembly> ValueConverterAssemblies =>
            base.ValueConverterAssemblies.Concat(new[] { typeof(SetupBase).Assembly, typeof(App).Assembly }).Distinct();

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            base.FillValueConverters(registry);
            // AddOrOverwrite replaces any converter named RestaurantCombo found by scanning. This
            // converter needs constructor arguments, so it is created here with the configuration
            // and the language binder.
            registry.AddOrOverwrite("RestaurantCombo",
                new RestaurantComboValueConverter(Mvx.Resolve<IAppConfiguration>(), Mvx.Resolve<IMvxLanguageBinder>()));
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // The base registrations come first. The names below are the attribute names used in
            // layout bindings, each limited to the view type given in angle brackets.
            base.FillTargetFactories(registry);

            registry.RegisterCustomBindingFactory<View>("AdaAppend", view => new AdaAppendBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaButton", view => new AdaButtonBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaCheckedButton", view => new AdaCheckedButtonBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaImageView", view => new AdaImageViewBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaPrepend", view => new AdaPrependBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaPrependTextWithButton", view => new AdaPrependTextWithButtonBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaSelected", view => new AdaSelectedBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaSelectedButton", view => new AdaSelectedButtonBinding(view));
            registry.RegisterCustomBindingFactory<View>("ADAViewState", view => new ADAViewStateBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaListButton", view => new AdaListButtonBinding(view));
            registry.RegisterCustomBindingFactory<View>("AdaView", view => new AdaViewBinding(view));
            // Registered on View, so "Visible" and "AnimatedVisible" can bind on any view.
            registry.RegisterCustomBindingFactory<View>("Visible", view => new ViewVisibilityBinding(view));
            registry.RegisterCustomBindingFactory<View>("AnimatedVisible", view => new AnimatedViewVisibilityBinding(view));
            registry.RegisterCustomBindingFactory<Button>("ButtonTint", view => new ButtonTintBinding(view));
            registry.RegisterCustomBindingFactory<CheckedTextView>("SelectionStyle", view => new CheckedTextViewSelectionStyleBinding(view));
            registry.RegisterCustomBindingFactory<EditText>("DismissOnEditorAction", view => new EditTextDismissOnEditorActionBinding(view));
            registry.RegisterCustomBindingFactory<EditText>("EditorAction", view => new EditTextEditorActionBinding(view));
            registry.RegisterCustomBindingFactory<EditText>("MaxLength", view => new EditTextMaxLengthBinding(view));
            registry.RegisterCustomBindingFactory<EditText>("ConvertedText", view => new EditTextValueConvertedTextBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("Icon", view => new ImageViewDrawableBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("IconPath", view => new ImageViewIconPathBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("ImageUrl", view => new ImageViewImageUrlBinding(view));
            registry.RegisterCustomBindingFactory<RelativeLayout>("LeftBorderTint", view => new LeftBorderTintBinding(view));
            registry.RegisterCustomBindingFactory<ImageView>("LegacyTint", view => new LegacyTintBinding(view));
            registry.RegisterCustomBindingFactory<LinearLayout>("Selection", view => new LinearLayoutSelectionBinding(view));
            registry.RegisterCustomBindingFactory<MvxLinearLayout>("MenuItemLabelSource", view => new MenuItemLabelSourceBinding(view));
            registry.RegisterCustomBindingFactory<OloMap>("MapCommand", view => new OloMapCommandBinding(view));
            registry.RegisterCustomBindingFactory<OloMap>("MapEntities", view => new OloMapEntitiesBinding(view));
            registry.RegisterCustomBindingFactory<TextView>("TextColor", view => new TextViewTextColorBinding(view));
            registry.RegisterCustomBindingFactory<View>("BackgroundColor", view => new ViewBackgroundColorBinding(view));
            registry.RegisterCustomBindingFactory<CompoundButton>("ButtonImage", view => new CompoundButtonImageBinding(view));
            registry.RegisterCustomBindingFactory<View>("InlineOptionSelectionHighlight", view => new InlineOptionSelectionHighlightBinding(view));
            registry.RegisterCustomBindingFactory<ViewGroup>("InlineOptionVisibility", view => new InlineOptionVisibilityBinding(view));
            registry.RegisterCustomBindingFactory<View>("LeftBorderOverrideTint", view => new LeftBorderOverrideTintBinding(view));
            registry.RegisterCustomBindingFactory<LinearLayout>("Orientation", view => new LinearLayoutOrientationBinding(view));
            registry.RegisterCustomBindingFactory<View>("DoubleTap", view => new ViewDoubleTapBinding(view));
        }
    }
}
