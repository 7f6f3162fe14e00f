/*
 * Money formatting with a dot and two decimals in any culture, plus percentage amounts.
 */
using System;
using System.Globalization;

namespace AppCore.Extensions
{
    public static class DecimalExtensions
    {
        public static string ToMoney(this decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
        public static decimal FifteenPercent(this decimal value) => value.Percent(15);
        public static decimal TwentyPercent(this decimal value) => value.Percent(20);
        public static decimal TwentyFivePercent(this decimal value) => value.Percent(25);
        /// <summary>
        /// Rounds to cents with halves going away from zero: 15 percent of 10.10 is 1.515, which
        /// gives 1.52.
        /// </summary>
        public static decimal Percent(this decimal value, decimal percentage) => Math.Round(value * percentage / 100m, 2, MidpointRounding.AwayFromZero);
    }
}
