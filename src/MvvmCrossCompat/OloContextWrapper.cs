using Android.Content;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace MvvmCrossCompat
{
    /// <summary>
    /// Wraps an activity's base context so that every layout it inflates is bound to the activity's binding context.
    /// </summary>
    public static class OloContextWrapper
    {
        public static Context Wrap(Context baseContext, IMvxBindingContextOwner bindingContextOwner)
        {
            return MvxContextWrapper.Wrap(baseContext, bindingContextOwner);
        }
    }
}
