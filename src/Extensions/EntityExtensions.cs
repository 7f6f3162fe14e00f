/*
 * Picks the theme colour for a restaurant's customer message: the accent colour when there is an
 * availability message, and the subtle text colour otherwise, which includes a null restaurant.
 */
using System;
using Android.Content;
using AppCoreUI.DroidResources;
using OloApiClient.Entities;

namespace AppCoreUI.Droid.Extensions
{
    public static class EntityExtensions
    {
        public static Android.Graphics.Color GetCustomerMessageColor(this Restaurant restaurant, Context context)
        {
            var colorAttribute = string.IsNullOrWhiteSpace(restaurant?.AvailabilityMessage)
                ? Resource.Attribute.olo_color_body_subtle_text
                : Resource.Attribute.olo_color_body_accent;

            return context.GetThemeColor(colorAttribute);
        }
    }
}
