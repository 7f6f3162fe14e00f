/*
 * Takes a path string, turns it into a Drawable through the GetDrawableByPath extension, and hands
 * it to the base binding, which hides the view if no drawable comes back.
 */
using System;
using AppCoreUI.Droid.Extensions;
using Android.Graphics.Drawables;
using Android.Widget;


namespace AppCoreUI.Droid.Binding
{
    public class ImageViewIconPathBinding : ImageViewDrawableBinding
    {
        public ImageViewIconPathBinding(ImageView imageView) : base(imageView)
        {

        }

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            Drawable drawable = View.Context.GetDrawableByPath((string)value);
            base.SetValueImpl(target, drawable);
        }
    }
}
