/*
 * Makes the view visible only when the bound Basket is in OrderAhead mode; the parameter and the
 * default value passed in are not consulted.
 */
using AppCore.Converters;

using OloApiClient.Entities;

namespace AppCoreUI.Droid.Converters
{
    public class OrderAheadOnlyVisibilityValueConverter : VisibilityValueConverter
    {
        protected override bool IsATrueValue(object value, object parameter, bool defaultValue)
        {
            var basket = (Basket)value;
            return basket.Mode == OrderMode.OrderAhead;
        }
    }
}
