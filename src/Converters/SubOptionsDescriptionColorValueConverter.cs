/*
 * Maps a boolean to a theme color for binding: true gives the body accent color and false gives
 * the body text color.
 */
using System;
using System.Globalization;
using Android.Graphics;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Platform.Converters;
using Resource=AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Converters
{
    public class SubOptionsDescriptionColorValueConverter : MvxValueConverter<bool, Color>
    {
        protected override Color Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = value ? Resource.Attribute.olo_color_body_accent : Resource.Attribute.olo_color_body_text;

            // The color is read from the application context's theme, not from the theme of the
            // view being bound.
            return Android.App.Application.Context.GetThemeColor(color);
        }
    }
}
