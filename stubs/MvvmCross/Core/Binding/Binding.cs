// Stand-in for MvvmCross 5's MvvmCross.Binding: binding modes, constants and the binding builder that registers the engine's services.
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource
    }

    public static class MvxBindingConstant
    {
        public static readonly object UnsetValue = new object();
    }

    // Each registry is filled by the Fill* virtuals first and registered afterwards, so callbacks waiting for it add to it and win.
    public class MvxBindingBuilder
    {
        public virtual void DoRegistration()
        {
            Mvx.RegisterSingleton<IMvxBinder>(new MvxFromTextBinder());
            var converters = new MvxValueConverterRegistry();
            FillValueConverters(converters);
            Mvx.RegisterSingleton<IMvxValueConverterLookup>(converters);
            Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            var combiners = new MvxValueCombinerRegistry();
            FillValueCombiners(combiners);
            Mvx.RegisterSingleton<IMvxValueCombinerRegistry>(combiners);
            var targets = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(targets);
            Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targets);
        }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry) => registry.AddOrOverwrite("Language", new MvxLanguageConverter());

        protected virtual void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }
    }
}
