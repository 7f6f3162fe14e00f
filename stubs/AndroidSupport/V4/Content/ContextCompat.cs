// Stand-in for the support library's android.support.v4.content.ContextCompat and android.support.v4.graphics.drawable.DrawableCompat: thin forwards to the framework.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
    /// <summary>Static helpers over Context; permissions are always granted.</summary>
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Permission.Granted;
        }

        public static Drawable GetDrawable(Context context, int id)
        {
            return context.Resources.GetDrawable(id);
        }

        public static int GetColor(Context context, int id)
        {
            return context.Resources.GetColor(id);
        }

        public static ColorStateList GetColorStateList(Context context, int id)
        {
            return context.Resources.GetColorStateList(id);
        }
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    /// <summary>Static helpers over Drawable; tints are kept on the drawable, nothing is drawn.</summary>
    public sealed class DrawableCompat : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable)
        {
            return drawable;
        }

        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint)
        {
            drawable?.SetTint(tint);
        }

        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint)
        {
            drawable?.SetTintList(tint);
        }
    }
}
