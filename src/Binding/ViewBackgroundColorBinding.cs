/*
 * One-way binding that sets a View's background color from a bound Color. The unboxing cast throws
 * on null or on any other type.
 */
using Android.Graphics;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using System;

namespace AppCoreUI.Droid.Binding
{
    public class ViewBackgroundColorBinding : MvxAndroidTargetBinding
    {
        private View View => (View)Target;

        public ViewBackgroundColorBinding(View view) : base(view)
        {

        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(Color);

        protected override void SetValueImpl(object target, object value)
        {
            View.SetBackgroundColor((Color)value);
        }
    }
}
