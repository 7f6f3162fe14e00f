// Stand-in for MvvmCross's binding extension methods: ConvertToBoolean (MvvmCross.Binding.Extensions) and non-generic IEnumerable helpers (MvvmCross.Binding.ExtensionMethods).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace MvvmCross.Binding.Extensions
{
    public static class MvxBooleanConversionExtensions
    {
        /// <summary>
        /// Value types other than numbers, such as enums and structs, give true in this stub.
        /// MvvmCross compares such a value with its type's default, so there an enum at zero gives
        /// false.
        /// </summary>
        public static bool ConvertToBoolean(this object result)
            => result switch
            {
                null => false,
                bool b => b,
                string s => s.Length > 0,
                IConvertible c when result.GetType().IsPrimitive || result is decimal => c.ToDouble(CultureInfo.InvariantCulture) != 0,
                _ => true
            };
    }
}

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items) => items == null ? 0 : items is ICollection c ? c.Count : Enumerable.Count(items.Cast<object>());

        public static object ElementAt(this IEnumerable items, int position) => items?.Cast<object>().Skip(position).FirstOrDefault();

        public static int GetPosition(this IEnumerable items, object item)
            => items == null ? -1 : items.Cast<object>().Select((x, i) => Equals(x, item) ? i : -1).FirstOrDefault(i => i >= 0, -1);

        // Fits a value to a property type: null/UnsetValue give the default, strings are formatted, numbers, enums and booleans converted.
        public static object MakeSafeValue(this Type type, object value)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value == MvxBindingConstant.UnsetValue)
            {
                return type.IsValueType && underlying == type ? Activator.CreateInstance(type) : null;
            }

            try
            {
                return type.IsInstanceOfType(value) ? value
                    : underlying == typeof(string) ? (value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString())
                    : underlying == typeof(bool) ? Extensions.MvxBooleanConversionExtensions.ConvertToBoolean(value)
                    : underlying.IsEnum ? (value is string s ? Enum.Parse(underlying, s, true) : Enum.ToObject(underlying, value))
                    : value is IConvertible && (underlying.IsPrimitive || underlying == typeof(decimal)) ? Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture)
                    : value;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return type.IsValueType ? Activator.CreateInstance(underlying) : null;
            }
        }
    }
}
