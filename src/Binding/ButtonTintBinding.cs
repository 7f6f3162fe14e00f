/*
 * A one-way MvvmCross target binding that takes a Color from the view model and passes its packed
 * integer value to the button's SetLegacyButtonColorStates extension.
 */
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using System;
using AppCoreUI.Droid.Extensions;

namespace AppCoreUI.Droid.Binding
{
    public class ButtonTintBinding : MvxAndroidTargetBinding
    {
        private Button View => (Button)Target;

        public ButtonTintBinding(Button buttonView) : base(buttonView)
        {

        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(Color);

        protected override void SetValueImpl(object target, object value)
        {
            // The unboxing cast throws when the bound value is null or is not a Color.
            var setColor = (Color)value;
            View.SetLegacyButtonColorStates((int)setColor);
        }
    }
}
