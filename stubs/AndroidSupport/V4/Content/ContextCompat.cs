// Stand-in for the support library's ContextCompat and DrawableCompat: permissions as the phone answered their requests, tints kept on the drawable.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the context, unlike the support library, which checks the permission through it.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => AndroidHost.CheckPermission(permission);
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public sealed class DrawableCompat : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable?.SetTint(tint);
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable?.SetTintList(tint);
    }
}
