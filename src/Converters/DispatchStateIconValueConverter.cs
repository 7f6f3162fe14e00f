/*
 * Turns the icon path that the shared base converter picks for each dispatch step into a tinted
 * Android drawable. Each step override asks the base class for its path string and passes it to
 * LoadImageFromPath. That method maps the path to a drawable resource name, looks it up in the app
 * package and tints it with a colour from the current theme. A path with no matching resource
 * yields null instead of an image.
 */
using Android.App;
using Android.Graphics.Drawables;
using AppCore.Converters;
using AppCore.ViewModels.User;
using AppCoreUI.DroidResources;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Platform.Converters;
using System;

using AndroidApp = Android.App.Application;

namespace AppCoreUI.Droid.Converters
{
    public class DispatchStateIconValueConverter : DispatchStateIconPathValueConverter
    {
        protected override object ConvertForPrepareStep(DispatchStatusViewModel viewModel)
        {
            return LoadImageFromPath(base.ConvertForPrepareStep(viewModel) as string);
        }

        protected override object ConvertForPickupStep(DispatchStatusViewModel viewModel)
        {
            return LoadImageFromPath(base.ConvertForPickupStep(viewModel) as string);
        }

        protected override object ConvertForDeliveryStep(DispatchStatusViewModel viewModel)
        {
            return LoadImageFromPath(base.ConvertForDeliveryStep(viewModel) as string);
        }

        private Drawable LoadImageFromPath(string iconPath)
        {
            // The path is lowercased, slashes become underscores and ".png" is removed, so
            // "Icons/State_Done.png" becomes "icons_state_done". A null path stays null.
            string resourceName = iconPath?.ToLowerInvariant().Replace("/", "_").Replace(".png", "");
            int imageResId = AndroidApp.Context.Resources.GetIdentifier(resourceName, "drawable", AndroidApp.Context.PackageName);

            // GetIdentifier returns 0 when the package has no drawable by that name, so null is
            // returned before any tinting.
            if (imageResId == 0)
            {
                return null;
            }

            var drawable = AndroidApp.Context.Resources.GetDrawable(imageResId);

            var tintResId = Resource.Attribute.olo_color_body_accent;
            // These checks compare the original path exactly and are case-sensitive. The cancel
            // icon gets the body text colour, the inactive icon gets subtle text, and every other
            // path keeps the accent colour.
            if (iconPath == "state_cancel.png")
            {
                tintResId = Resource.Attribute.olo_color_body_text;
            }
            else if (iconPath == "state_inactive.png")
            {
                tintResId = Resource.Attribute.olo_color_body_subtle_text;
            }
            var tintColor = AndroidApp.Context.GetThemeColor(tintResId);
            drawable.SetLegacyTint(tintColor);

            return drawable;
        }
    }
}
