using System;

namespace AppCore.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The enum value the text names (case ignored, or its number), else the fallback.
        /// </summary>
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
