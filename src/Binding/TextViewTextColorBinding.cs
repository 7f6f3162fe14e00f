/*
 * Animates a TextView's text color toward each bound Color over 250 ms, using an ARGB object
 * animator on the textColor property.
 */
using System;
using Android.Animation;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding
{
    public class TextViewTextColorBinding : MvxAndroidTargetBinding
    {
        private const int AnimationDuration = 250;
        private const string ValueType = "textColor";
        private TextView View => (TextView)Target;
        /// <summary>
        /// Starts transparent, so the first animation fades in from no color rather than from the
        /// view's current color. Each later animation starts from the last bound color.
        /// </summary>
        private Color _previousColor = Color.Transparent;

        public TextViewTextColorBinding(TextView textView) : base(textView)
        {

        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(Color);

        protected override void SetValueImpl(object target, object value)
        {
            var setColor = (Color)value;

            // Skips the animation when the view's default text color already equals the target.
            if (View.TextColors.DefaultColor == setColor)
            {
                return;
            }

            var animation = ObjectAnimator.OfArgb(View, ValueType, (int)_previousColor, (int)setColor);
            animation.SetEvaluator(new ArgbEvaluator());
            animation.SetDuration(AnimationDuration);
            animation.Start();
            _previousColor = setColor;
        }
    }
}
