/*
 * Builds the two-line address, leaving out blank parts at each level. State and zip are joined
 * with a space, that result is joined to the city with a comma, and an empty line is dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Platform.Converters;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// A restaurant's postal address on two lines: street, then "City, State Zip".
    /// </summary>
    public class RestaurantAddressValueConverter : MvxValueConverter<Restaurant, string>
    {
        protected override string Convert(Restaurant value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var stateZip = string.Join(" ", new[] { value.State, value.Zip }.Where(s => !string.IsNullOrWhiteSpace(s)));
            // Example: city Springfield, blank state and zip 12345 give "Springfield, 12345"; with
            // all three blank there is no second line.
            var cityLine = string.Join(", ", new[] { value.City, stateZip }.Where(s => !string.IsNullOrWhiteSpace(s)));

            var lines = new List<string>();
            if (!string.IsNullOrWhiteSpace(value.StreetAddress))
            {
                lines.Add(value.StreetAddress);
            }

            if (cityLine.Length > 0)
            {
                lines.Add(cityLine);
            }

            // A restaurant with no address parts yields an empty string.
            return string.Join("\n", lines);
        }
    }
}
