// Stand-in for MvvmCross 5's MvvmCross.Platform.Converters: value converter bases, the named converter registry and its assembly filler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Binding;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        /// <summary>
        /// This stub throws NotImplementedException, whereas MvvmCross 5's base Convert and
        /// ConvertBack return MvxBindingConstant.UnsetValue.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    // A value that is not a TFrom converts to UnsetValue; null becomes default(TFrom).
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// An exception thrown by the typed Convert reaches the caller in this stub, whereas
        /// MvvmCross 5 wraps the cast and the call in a catch that returns UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TFrom || value == null ? Convert(value == null ? default : (TFrom)value, targetType, parameter, culture) : MvxBindingConstant.UnsetValue;

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TTo || value == null ? ConvertBack(value == null ? default : (TTo)value, targetType, parameter, culture) : MvxBindingConstant.UnsetValue;

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterRegistry, IMvxValueConverterLookup
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[name] = converter;
            }
        }

        public IMvxValueConverter Find(string converterName)
        {
            lock (_converters)
            {
                return converterName != null && _converters.TryGetValue(converterName, out var converter) ? converter : null;
            }
        }
    }

    // Registers each public non-abstract converter with a parameterless constructor, named without "Mvx" and "ValueConverter"/"Converter".
    public static class MvxValueConverterRegistryFiller
    {
        public static void Fill(this IMvxValueConverterRegistry registry, params Assembly[] assemblies) => registry.Fill((IEnumerable<Assembly>)assemblies);

        public static void Fill(this IMvxValueConverterRegistry registry, IEnumerable<Assembly> assemblies)
        {
            var types = assemblies.Distinct().SelectMany(a => a.ExceptionSafeGetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && (t.IsPublic || t.IsNestedPublic)
                    && typeof(IMvxValueConverter).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in types)
            {
                registry.AddOrOverwrite(FindName(type), (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        public static string FindName(Type type)
        {
            var name = type.Name.StartsWith("Mvx", StringComparison.Ordinal) ? type.Name.Substring(3) : type.Name;
            var suffix = new[] { "ValueConverter", "Converter" }.FirstOrDefault(s => name.EndsWith(s, StringComparison.Ordinal) && name.Length > s.Length);
            return suffix == null ? name : name.Substring(0, name.Length - suffix.Length);
        }
    }
}
