/*
 * Builds one display string for a restaurant: the address text, a blank line, then the vendor
 * attribute text. Both inner converters are created once in the constructor, the vendor one with
 * the injected configuration and language binder, and both are reused for every conversion.
 */
using AppCore.Configuration;
using AppCore.Converters;

using MvvmCross.Platform.Converters;

using OloApiClient.Entities;

using System;
using System.Globalization;
using System.Text;

using MvvmCross.Localization;

namespace AppCoreUI.Droid.Converters
{
    public class RestaurantComboValueConverter : MvxValueConverter<Restaurant, String>
    {
        private readonly RestaurantAddressValueConverter _restaurantConverter;
        private readonly VendorAttributesValueConverter _vendorConverter;

        public RestaurantComboValueConverter(IAppConfiguration configuration, IMvxLanguageBinder language) : base()
        {
            _restaurantConverter = new RestaurantAddressValueConverter();
            _vendorConverter = new VendorAttributesValueConverter(configuration, language);
        }

        protected override String Convert(Restaurant value, Type targetType, object parameter, CultureInfo culture)
        {
            var address = _restaurantConverter.Convert(value, targetType, null, null);
            var vendorString = _vendorConverter.Convert(value, targetType, null, null);
            // A null result from either converter becomes an empty string, so the "\n\n" separator
            // always appears. For example, address "1 Main St" with a null vendor result gives "1
            // Main St\n\n".
            return address?.ToString() + "\n\n" + (vendorString?.ToString());
        }
    }
}
