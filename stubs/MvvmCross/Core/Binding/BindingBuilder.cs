// Stand-in for MvvmCross 5's MvvmCross.Binding.MvxBindingBuilder (portable part): registers the binding engine's services and fills its registries.
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Binding.Parse.Binding;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    /// <summary>
    /// DoRegistration registers the parser, binder, source-step factory and the three registries. Each registry is
    /// filled by this builder first (Fill* virtuals) and registered in IoC afterwards, so callbacks waiting for it
    /// (plugins, the setup) add to it and win over the built-ins.
    /// </summary>
    public class MvxBindingBuilder
    {
        public virtual void DoRegistration()
        {
            RegisterCore();
            RegisterValueConverterRegistry();
            RegisterValueCombinerRegistry();
            RegisterTargetBindingFactoryRegistry();
            RegisterPlatformSpecificComponents();
        }

        protected virtual void RegisterCore()
        {
            Mvx.RegisterSingleton<IMvxBindingDescriptionParser>(CreateBindingDescriptionParser());
            Mvx.RegisterSingleton<IMvxSourceStepFactory>(new MvxSourceStepFactory());
            Mvx.RegisterSingleton<IMvxBinder>(CreateBinder());
        }

        protected virtual IMvxBindingDescriptionParser CreateBindingDescriptionParser() => new MvxBindingDescriptionParser();

        protected virtual IMvxBinder CreateBinder() => new MvxFromTextBinder();

        protected virtual void RegisterValueConverterRegistry()
        {
            var registry = new MvxValueConverterRegistry();
            FillValueConverters(registry);
            Mvx.RegisterSingleton<IMvxValueConverterLookup>(registry);
            Mvx.RegisterSingleton<IMvxValueConverterRegistry>(registry);
        }

        protected virtual void RegisterValueCombinerRegistry()
        {
            var registry = new MvxValueCombinerRegistry();
            FillValueCombiners(registry);
            Mvx.RegisterSingleton<IMvxValueCombinerLookup>(registry);
            Mvx.RegisterSingleton<IMvxValueCombinerRegistry>(registry);
        }

        protected virtual void RegisterTargetBindingFactoryRegistry()
        {
            var registry = CreateTargetBindingRegistry();
            FillTargetFactories(registry);
            Mvx.RegisterSingleton<IMvxTargetBindingFactory>(registry);
            Mvx.RegisterSingleton(registry);
        }

        protected virtual IMvxTargetBindingFactoryRegistry CreateTargetBindingRegistry() => new MvxTargetBindingFactoryRegistry();

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            registry.AddOrOverwrite("Language", new MvxLanguageConverter());
        }

        protected virtual void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
            registry.AddOrOverwrite("Format", new MvxFormatValueCombiner());
            registry.AddOrOverwrite("If", new MvxIfValueCombiner());
            registry.AddOrOverwrite("Not", new MvxNotValueCombiner());
            registry.AddOrOverwrite("And", new MvxAndValueCombiner());
            registry.AddOrOverwrite("Or", new MvxOrValueCombiner());
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        protected virtual void RegisterPlatformSpecificComponents()
        {
        }
    }
}

namespace MvvmCross.Binding.Converters
{
    /// <summary>
    /// Names of the converters the binding engine registers itself (the namespace exists for the app's imports).
    /// </summary>
    public static class MvxBuiltInConverterNames
    {
        public const string Language = "Language";
        public const string Visibility = "Visibility";
        public const string InvertedVisibility = "InvertedVisibility";
    }
}
