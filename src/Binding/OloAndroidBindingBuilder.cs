/*
 * Customises MvvmCross Android binding setup. Layouts are inflated through the Olo inflater
 * factory, and three named value combiners are registered for use in binding expressions.
 */
using MvvmCross.Binding;
using MvvmCross.Binding.Droid;
using MvvmCross.Binding.Droid.Binders;
using MvvmCross.Binding.Combiners;

namespace AppCoreUI.Droid.Binding
{
    public class OloAndroidBindingBuilder : MvxAndroidBindingBuilder
    {
        protected override IMvxLayoutInflaterHolderFactoryFactory CreateLayoutInflaterFactoryFactory()
        {
            return new OloLayoutInflaterFactoryFactory();
        }

        protected override void FillValueCombiners(IMvxValueCombinerRegistry registry)
        {
            // Base combiners are filled first, so AddOrOverwrite lets these names replace any base
            // combiner with the same name.
            base.FillValueCombiners(registry);
            registry.AddOrOverwrite("DeliveryModeDescription", new AppCore.Converters.DeliveryModeDescriptionValueCombiner());
            registry.AddOrOverwrite("ManualFireInstructions", new AppCore.Converters.ManualFireInstructionsValueCombiner());
            registry.AddOrOverwrite("OrderStatus", new AppCore.Converters.OrderStatusValueCombiner());
        }
    }

}
