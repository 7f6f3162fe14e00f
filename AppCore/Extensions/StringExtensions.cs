/*
 * String helpers. ToEnum trims the text and parses it ignoring case; it returns the fallback for
 * blank text, unknown names or undefined numbers such as "42".
 */
using System;

namespace AppCore.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static T ToEnum<T>(this string value, T fallback) where T : struct, Enum
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback;
            }

            return Enum.TryParse(value.Trim(), true, out T result) && Enum.IsDefined(typeof(T), result) ? result : fallback;
        }
    }
}
