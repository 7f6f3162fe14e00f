/*
 * Converts a DeliveryState directly into a tinted drawable. Convert picks a resource name from the
 * state and resolves it in the app package, returning null if it is missing. It then tints the
 * drawable with the theme colour that GetTintColor chooses for the same state.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;

using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

using OloApiClient.Entities;

using System;
using System.Globalization;

using AndroidApp = Android.App.Application;

namespace AppCoreUI.Droid.Converters
{
    public class DispatchStateToDrawableValueConverter : MvvmCross.Platform.Converters.MvxValueConverter<DeliveryState, Drawable>
    {
        protected override Drawable Convert(DeliveryState value, Type targetType, object parameter, CultureInfo culture)
        {
            string resourceName = GetResourceName(value);
            // GetIdentifier returns 0 when no drawable has this name, and that case returns null
            // instead of throwing from GetDrawable.
            int imageResId = AndroidApp.Context.Resources.GetIdentifier(resourceName, "drawable", AndroidApp.Context.PackageName);

            if (imageResId == 0)
            {
                return null;
            }

            var drawable = AndroidApp.Context.Resources.GetDrawable(imageResId);
            var tintResId = GetTintColor(value);
            var tintColor = AndroidApp.Context.GetThemeColor(tintResId);
            drawable.SetLegacyTint(tintColor);

            return drawable;
        }

        /// <summary>
        /// Returns a theme attribute, not a colour. Cancelled maps to body text and Unknown to
        /// subtle text, and every other state, for example Delivered, keeps the accent colour.
        /// </summary>
        private static int GetTintColor(DeliveryState value)
        {
            var tintResId = Resource.Attribute.olo_color_body_accent;

            if (value == DeliveryState.Cancelled)
            {
                tintResId = Resource.Attribute.olo_color_body_text;
            }
            else if (value == DeliveryState.Unknown)
            {
                tintResId = Resource.Attribute.olo_color_body_subtle_text;
            }

            return tintResId;
        }

        /// <summary>
        /// Cancelled maps to "state_cancel" and Delivered to "state_completed". Every other state,
        /// including Unknown, falls through to "state_current", although Unknown is still tinted
        /// with the subtle colour.
        /// </summary>
        private string GetResourceName(DeliveryState state)
        {
            if (state == DeliveryState.Cancelled)
            {
                return "state_cancel";
            }
            if (state == DeliveryState.Delivered)
            {
                return "state_completed";
            }

            return "state_current";
        }
    }
}
