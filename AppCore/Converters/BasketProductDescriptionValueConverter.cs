using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Platform.Converters;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// A basket line's chosen options, comma-separated (an option taken more than once shows its count: "2 x
    /// Bacon"), then the special instructions in quotes on their own line.
    /// </summary>
    public class BasketProductDescriptionValueConverter : MvxValueConverter<BasketProduct, string>
    {
        protected override string Convert(BasketProduct value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var choices = string.Join(", ", ((IEnumerable<BasketChoice>)value.Choices ?? Enumerable.Empty<BasketChoice>())
                .Where(c => !string.IsNullOrWhiteSpace(c.Name))
                .Select(c => c.Quantity > 1 ? string.Format(CultureInfo.InvariantCulture, "{0} x {1}", c.Quantity, c.Name) : c.Name));

            if (string.IsNullOrWhiteSpace(value.SpecialInstructions))
            {
                return choices;
            }

            var instructions = "\"" + value.SpecialInstructions.Trim() + "\"";
            return choices.Length == 0 ? instructions : choices + "\n" + instructions;
        }
    }
}
