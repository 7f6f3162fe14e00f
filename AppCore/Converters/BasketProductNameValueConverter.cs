using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// A basket line's product name, preceded by the quantity when more than one ("2 x Burger").
    /// </summary>
    public class BasketProductNameValueConverter : MvxValueConverter<BasketProduct, string>
    {
        protected override string Convert(BasketProduct value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value.Quantity > 1 ? string.Format(CultureInfo.InvariantCulture, "{0} x {1}", value.Quantity, value.Name) : value.Name ?? string.Empty;
        }
    }
}
