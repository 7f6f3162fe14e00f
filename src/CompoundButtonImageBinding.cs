/*
 * Binds a string drawable path one-way onto a compound button, resolving the path through the
 * button's context and using the result as the button drawable.
 */
using System;
using AppCoreUI.Droid.Extensions;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid
{
    public class CompoundButtonImageBinding : MvxAndroidTargetBinding
    {
        protected CompoundButton View => (CompoundButton)Target;

        public CompoundButtonImageBinding(CompoundButton compoundButtonView) : base(compoundButtonView)
        {
        }

        public override MvxBindingMode DefaultMode
        {
            // One-way: values flow only from the view model to the button.
            get { return MvxBindingMode.OneWay; }
        }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var drawable = View.Context.GetDrawableByPath((string)value);

            // If no drawable is found for the path, the button keeps whatever drawable it already
            // had.
            if (drawable != null)
            {
                View.SetButtonDrawable(drawable);
            }
        }
    }
}
