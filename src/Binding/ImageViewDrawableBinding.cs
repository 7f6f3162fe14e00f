/*
 * Shows a bound Drawable in an ImageView and collapses the view when there is none. Subclasses
 * convert other values to a Drawable and call this SetValueImpl.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using System;

namespace AppCoreUI.Droid.Binding
{
    public class ImageViewDrawableBinding : MvxAndroidTargetBinding
    {
        protected ImageView View => (ImageView)Target;

        public ImageViewDrawableBinding(ImageView imageView) : base(imageView)
        {

        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(Drawable);

        protected override void SetValueImpl(object target, object value)
        {
            var drawable = value as Drawable;

            // A null or non-Drawable value makes the view Gone. The previous image stays set but
            // is hidden.
            if (drawable == null)
            {
                View.Visibility = ViewStates.Gone;
                return;
            }

            View.Visibility = ViewStates.Visible;
            View.SetImageDrawable(drawable);
        }
    }
}
