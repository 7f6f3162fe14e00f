/*
 * Screen helpers built on an Android Context: converting density-independent pixels, reading
 * colours, strings and dimensions from the current theme, finding drawables by path, and running a
 * runtime permission request from a fragment. The colour and dimension readers resolve the
 * attribute to a resource ID, read that resource's styled attributes, and recycle the typed array
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Runtime;
using Android.Util;
using AppCore.Services;
using MvvmCross.Platform;

namespace AppCoreUI.Droid.Extensions
{
    public static class ContextExtensions
    {
        public static int DpToPx(this Context context, float dp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;

            // Adding 0.5 before the int cast rounds to the nearest pixel. For example, 10 dp at
            // density 2.625 gives 26.25 + 0.5 = 26.75, which becomes 26.
            return (int) (dp * metrics.Density + 0.5);
        }

        public static Color GetThemeColor(this Context context, int themeAttribute)
        {
            var typedValue = new TypedValue();
            context.Theme.ResolveAttribute(themeAttribute, typedValue, true);
            var attrs = new[] { themeAttribute };
            var obtainedStyles = context.ObtainStyledAttributes(typedValue.ResourceId, attrs);
            // Black is returned when the attribute holds no colour.
            var color = obtainedStyles.GetColor(0, (int)Color.Black);
            obtainedStyles.Recycle();
            return color;
        }

        public static string GetThemeString(this Context context, int themeAttribute)
        {
            var typedValue = new TypedValue();
            context.Theme.ResolveAttribute(themeAttribute, typedValue, true);
            return typedValue.CoerceToString();
        }

        public static int? GetThemeDimensionAsPixels(this Context context, int themeAttribute)
        {
            var typedValue = new TypedValue();
            context.Theme.ResolveAttribute(themeAttribute, typedValue, true);
            var attrs = new[] { themeAttribute };
            var obtainedStyles = context.ObtainStyledAttributes(typedValue.ResourceId, attrs);
            // A result of -1 marks a missing dimension and is turned into null below.
            var result = obtainedStyles.GetDimensionPixelSize(0, -1);
            obtainedStyles.Recycle();

            return result == -1 ? (int?) null : result;
        }

        /// <summary>
        /// If all the permissions are already granted, the callback runs at once. Otherwise the
        /// system prompt is shown, after an explanation dialog when Android asks for one. The
        /// outcome then arrives in the fragment's permission result callback under
        /// permissionResponseId, not through onGrantedPermission.
        /// </summary>
        public static async Task RequestPermissionWorkFlowAsync(this Fragment fragmentBase, string[] permissions, Action onGrantedPermission, string reasonForPermission, int permissionResponseId)
        {
            if (HasPermission(permissions, fragmentBase.Context))
            {
                onGrantedPermission.Invoke();
                return;
            }

            if (ActivityCompat.ShouldShowRequestPermissionRationale(fragmentBase.Activity, permissions.First()))
            {
                await Mvx.Resolve<IAlertDialogService>().ShowAsync(reasonForPermission, (i) =>
                {
                    fragmentBase.RequestPermissions(permissions, permissionResponseId);
                }, false);

                return;
            }

            fragmentBase.RequestPermissions(permissions, permissionResponseId);
        }

        private static bool HasPermission(string[] permissions, Context context)
        {
            // Returns true only when all of the permissions are granted.
            return permissions.Select(p => ContextCompat.CheckSelfPermission(context, p)).All(r => r == Permission.Granted);
        }

        public static Drawable GetDrawableByPath(this Context context, string path)
        {
            // For example, the path "Images/Logo.png" becomes the drawable resource name
            // "images_logo".
            var placeholderName = path?.ToLowerInvariant().Replace("/", "_").Replace(".png", "");

            Drawable placeholderImage = null;

            if (!string.IsNullOrWhiteSpace(placeholderName))
            {
                var resourceId = context.Resources.GetIdentifier(placeholderName, "drawable", context.PackageName);
                // A name with no drawable resource gives 0, and then no image.
                placeholderImage = resourceId == 0 ? null : context.Resources.GetDrawable(resourceId);
            }

            return placeholderImage;
        }
    }
}
