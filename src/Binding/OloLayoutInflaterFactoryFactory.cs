/*
 * Creates a new OloBindingLayoutInflaterFactory for each binding source it is given.
 */
using MvvmCross.Binding.Droid.Binders;

namespace AppCoreUI.Droid.Binding
{
    public class OloLayoutInflaterFactoryFactory : IMvxLayoutInflaterHolderFactoryFactory
    {
        public IMvxLayoutInflaterHolderFactory Create(object bindingSource)
        {
            return new OloBindingLayoutInflaterFactory(bindingSource);
        }
    }
}
