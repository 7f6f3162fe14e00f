using System;
using System.Globalization;

namespace AppCore.Extensions
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// The amount with two decimals and no currency sign ("5.00"), so that it parses back.
        /// </summary>
        public static string ToMoney(this decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static decimal FifteenPercent(this decimal value)
        {
            return value.Percent(15);
        }

        public static decimal TwentyPercent(this decimal value)
        {
            return value.Percent(20);
        }

        public static decimal TwentyFivePercent(this decimal value)
        {
            return value.Percent(25);
        }

        /// <summary>
        /// The given percentage of the amount, rounded to cents (halves away from zero).
        /// </summary>
        public static decimal Percent(this decimal value, decimal percentage)
        {
            return Math.Round(value * percentage / 100m, 2, MidpointRounding.AwayFromZero);
        }
    }
}
