/*
 * Applies a bound Color as an ImageView's image tint, wrapped in a single-entry ColorStateList.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using System;

namespace AppCoreUI.Droid.Binding
{
    public class LegacyTintBinding : MvxAndroidTargetBinding
    {
        private ImageView View => (ImageView)Target;

        public LegacyTintBinding(ImageView view) : base(view)
        {

        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(Color);

        protected override void SetValueImpl(object target, object value)
        {
            var tint = (Color)value;
            // A single empty state set matches every view state, so the one color is used whether
            // the view is pressed, disabled or neither.
            var states = new[]
            {
                new int[0]
            };

            View.ImageTintList = new ColorStateList
            (
                states,
                new[]
                {
                    (int)tint,
                }
            );
        }
    }
}
