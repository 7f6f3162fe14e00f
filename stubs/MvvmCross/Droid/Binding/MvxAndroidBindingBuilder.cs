// Stand-in for MvvmCross 5's MvvmCross.Binding.Droid.MvxAndroidBindingBuilder (MvvmCross.Binding.Droid): the binding engine plus Android's target bindings and inflater factory.
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.Binders;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform;

namespace MvvmCross.Binding.Droid
{
    /// <summary>
    /// Registers the base binding engine, an Android layout inflater factory factory and four
    /// target bindings (text, checked, click, visibility); the library's Android builder registers
    /// many more bindings and services.
    /// </summary>
    public class MvxAndroidBindingBuilder : MvxBindingBuilder
    {
        public override void DoRegistration()
        {
            base.DoRegistration();
            Mvx.RegisterSingleton(CreateLayoutInflaterFactoryFactory());
        }

        protected virtual IMvxLayoutInflaterHolderFactoryFactory CreateLayoutInflaterFactoryFactory() => new MvxLayoutInflaterFactoryFactory();

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            registry.RegisterCustomBindingFactory<TextView>("Text", view => new MvxTextViewTextTargetBinding(view));
            registry.RegisterCustomBindingFactory<CompoundButton>("Checked", view => new MvxCompoundButtonCheckedTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("Click", view => new MvxViewClickBinding(view));
            registry.RegisterCustomBindingFactory<View>("Visibility", view => new MvxViewVisibilityBinding(view));
        }
    }
}
