/*
 * Post-processes each view created during binding-aware layout inflation. After the base factory
 * has bound a view, style attributes are applied to buttons, text views and image views.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Binding.Droid.Binders;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding
{
    public class OloBindingLayoutInflaterFactory : MvxBindingLayoutInflaterFactory
    {
        private static readonly int MarshmallowSdk = (int) BuildVersionCodes.M;

        public OloBindingLayoutInflaterFactory(object source) : base(source)
        {
        }
        
        public override View BindCreatedView(View view, Context context, IAttributeSet attrs)
        {
            View boundView = base.BindCreatedView(view, context, attrs);

            var button = boundView as Button;
            if (button != null)
            {
                // Every Button is tinted here. Button is also a TextView, so it enters the block
                // below as well, where devices older than Marshmallow tint it a second time after
                // the font is set.
                button.TintDrawable();
            }

            if (boundView is TextView textView)
            {
                textView.SetFontFromStyle(context, attrs);

                if (button != null && (int) Build.VERSION.SdkInt < MarshmallowSdk)
                {
                    button.TintDrawable();
                }

                // This style setup applies only to text views that are neither buttons nor
                // EditText.
                if (button == null && !(textView is EditText))
                {
                    textView.SetupTextViewFromStyle(context, attrs);
                }
            }

            if (boundView is ImageView imageView)
            {
                // The image is loaded from the style attributes before the style tint is applied.
                imageView.LoadImageFromStyle(context, attrs);
                imageView.TintImageFromStyle(context, attrs);
            }

            return boundView;
        }
    }
}
