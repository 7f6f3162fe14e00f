/*
 * In tests membership with default equality and gives false for a null set; HasAttribute checks
 * the runtime type, inherited attributes included.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppCore.Extensions
{
    public static class ObjectExtensions
    {
        public static bool In<T>(this T value, params T[] set) => set != null && set.Contains(value, EqualityComparer<T>.Default);

        public static bool HasAttribute<TAttribute>(this object value) where TAttribute : Attribute
        {
            return value != null && value.GetType().IsDefined(typeof(TAttribute), true);
        }
    }
}
