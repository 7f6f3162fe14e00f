// Stand-in for MvvmCross's binding extension methods: ConvertToBoolean (MvvmCross.Binding.Extensions), non-generic IEnumerable helpers and safe value conversion (MvvmCross.Binding.ExtensionMethods).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace MvvmCross.Binding.Extensions
{
    public static class MvxBooleanConversionExtensions
    {
        /// <summary>
        /// null, false, zero and "" are false; other values are true.
        /// </summary>
        public static bool ConvertToBoolean(this object result)
        {
            switch (result)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case string s:
                    return !string.IsNullOrEmpty(s);
                case int i:
                    return i != 0;
                case long l:
                    return l != 0;
                case short sh:
                    return sh != 0;
                case byte by:
                    return by != 0;
                case double d:
                    return Math.Abs(d) > double.Epsilon;
                case float f:
                    return Math.Abs(f) > float.Epsilon;
                case decimal m:
                    return m != 0m;
                default:
                    return true;
            }
        }
    }
}

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items == null)
            {
                return 0;
            }

            if (items is ICollection collection)
            {
                return collection.Count;
            }

            var count = 0;
            var enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }

        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items == null)
            {
                return null;
            }

            if (items is IList list)
            {
                return position >= 0 && position < list.Count ? list[position] : null;
            }

            var index = 0;
            foreach (var item in items)
            {
                if (index++ == position)
                {
                    return item;
                }
            }

            return null;
        }

        public static int GetPosition(this IEnumerable items, object item)
        {
            if (items == null)
            {
                return -1;
            }

            if (items is IList list)
            {
                return list.IndexOf(item);
            }

            var index = 0;
            foreach (var candidate in items)
            {
                if (Equals(candidate, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }

    public static class MvxValueTypeExtensions
    {
        /// <summary>
        /// Makes a value fit a property of the given type: null or UnsetValue become the type's default, strings are
        /// formatted, numbers and enums converted, booleans follow ConvertToBoolean.
        /// </summary>
        public static object MakeSafeValue(this Type propertyType, object value)
        {
            if (propertyType == null || propertyType == typeof(object))
            {
                return value == MvxBindingConstant.UnsetValue ? null : value;
            }

            if (value == null || value == MvxBindingConstant.UnsetValue)
            {
                return propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null ? Activator.CreateInstance(propertyType) : null;
            }

            if (propertyType.IsInstanceOfType(value))
            {
                return value;
            }

            var underlying = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (underlying == typeof(string))
            {
                return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
            }

            if (underlying == typeof(bool))
            {
                return Extensions.MvxBooleanConversionExtensions.ConvertToBoolean(value);
            }

            try
            {
                if (underlying.IsEnum)
                {
                    if (value is string text)
                    {
                        return Enum.Parse(underlying, text, true);
                    }

                    return Enum.ToObject(underlying, Convert.ChangeType(value, Enum.GetUnderlyingType(underlying), CultureInfo.InvariantCulture));
                }

                if (value is IConvertible && (underlying.IsPrimitive || underlying == typeof(decimal) || underlying == typeof(DateTime)))
                {
                    return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return propertyType.IsValueType ? Activator.CreateInstance(underlying) : null;
            }

            return value;
        }
    }
}
