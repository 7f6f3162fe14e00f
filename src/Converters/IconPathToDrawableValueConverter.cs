/*
 * Binding converter that turns an icon path string into a Drawable by passing the path to the
 * GetDrawableByPath extension on the app-wide OloApp.AppContext; the parameter and culture are not
 * used.
 */
using System;
using System.Globalization;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Platform.Converters;
using Android.Graphics.Drawables;

namespace AppCoreUI.Droid.Converters
{
    public class IconPathToDrawableValueConverter : MvxValueConverter<string, Drawable>
    {
        protected override Drawable Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return OloApp.AppContext.GetDrawableByPath(value);
        }
    }
}
