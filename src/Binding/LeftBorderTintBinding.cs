/*
 * Recolors the LeftBorder layer of a RelativeLayout's layered background from a bound bool. True
 * uses the theme's body accent color and false the body text color.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.Widget;
using MvvmCross.Binding.Droid.Target;
using System;
using AppCoreUI.DroidResources;
using AppCoreUI.Droid.Extensions;

namespace AppCoreUI.Droid.Binding
{
    public class LeftBorderTintBinding : MvxAndroidTargetBinding
    {
        private RelativeLayout View => (RelativeLayout)Target;

        public LeftBorderTintBinding(RelativeLayout relativeLayout) : base(relativeLayout)
        {

        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            // The background must be a LayerDrawable with a GradientDrawable under that layer id;
            // otherwise the casts throw.
            var accentLayer = (GradientDrawable)((LayerDrawable)View.Background).FindDrawableByLayerId(Resource.Id.LeftBorder);
            int colorResource = (bool)value ? Resource.Attribute.olo_color_body_accent : Resource.Attribute.olo_color_body_text;
            accentLayer.SetColor((int)Application.Context.GetThemeColor(colorResource));
        }
    }
}
