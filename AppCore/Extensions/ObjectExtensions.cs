using System;
using System.Collections.Generic;
using System.Linq;

namespace AppCore.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Whether the value equals one of the given values.
        /// </summary>
        public static bool In<T>(this T value, params T[] set)
        {
            return set != null && set.Contains(value, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// Whether the object's class (or a base class) carries the attribute; false for null.
        /// </summary>
        public static bool HasAttribute<TAttribute>(this object value) where TAttribute : Attribute
        {
            return value != null && value.GetType().IsDefined(typeof(TAttribute), true);
        }
    }
}
