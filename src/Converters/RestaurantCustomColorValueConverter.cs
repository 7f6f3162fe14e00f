/*
 * Maps a Restaurant to the colour its customer message should use by delegating to
 * GetCustomerMessageColor with the application context. The target type, parameter and culture are
 * ignored.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Graphics;

using AppCore.Converters;

using AppCoreUI.Droid.Extensions;

using OloApiClient.Entities;

namespace AppCoreUI.Droid.Converters
{
    public class RestaurantCustomColorValueConverter : MvvmCross.Platform.Converters.MvxValueConverter<Restaurant, Color>
    {
        protected override Android.Graphics.Color Convert(Restaurant value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.GetCustomerMessageColor(Android.App.Application.Context);
        }
    }
}
