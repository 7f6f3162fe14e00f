// Stand-in for MvvmCross 5's MvvmCross.Platform.Converters (MvvmCross.Platform): value converter bases, the named converter registry and its assembly filler.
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
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }

    /// <summary>
    /// Typed converter: a value that is not a TFrom converts to UnsetValue; null becomes default(TFrom).
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!TryCast<TFrom>(value, out var from))
            {
                return MvxBindingConstant.UnsetValue;
            }

            return Convert(from, targetType, parameter, culture);
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!TryCast<TTo>(value, out var to))
            {
                return MvxBindingConstant.UnsetValue;
            }

            return ConvertBack(to, targetType, parameter, culture);
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();

        private static bool TryCast<T>(object value, out T result)
        {
            if (value is T typed)
            {
                result = typed;
                return true;
            }

            if (value == null)
            {
                result = default;
                return true;
            }

            result = default;
            return false;
        }
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
    {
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
            if (string.IsNullOrEmpty(converterName))
            {
                return null;
            }

            lock (_converters)
            {
                _converters.TryGetValue(converterName, out var converter);
                return converter;
            }
        }

        public IEnumerable<string> Names
        {
            get
            {
                lock (_converters)
                {
                    return _converters.Keys.ToList();
                }
            }
        }
    }

    /// <summary>
    /// Fills a converter registry from assemblies: every public, non-abstract, non-generic IMvxValueConverter with a
    /// public parameterless constructor, named by its class name less a leading "Mvx" and a trailing
    /// "ValueConverter" (or "Converter").
    /// </summary>
    public static class MvxValueConverterRegistryFiller
    {
        public static void Fill(this IMvxValueConverterRegistry registry, IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies.Where(a => a != null).Distinct())
            {
                registry.Fill(assembly);
            }
        }

        public static void Fill(this IMvxValueConverterRegistry registry, Assembly assembly)
        {
            var types = assembly.ExceptionSafeGetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && (t.IsPublic || t.IsNestedPublic))
                .Where(t => typeof(IMvxValueConverter).IsAssignableFrom(t))
                .Where(t => t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in types)
            {
                try
                {
                    registry.AddOrOverwrite(FindName(type), (IMvxValueConverter)Activator.CreateInstance(type));
                }
                catch (Exception ex)
                {
                    Mvx.Warning("Value converter {0} could not be created: {1}", type.FullName, ex.Message);
                }
            }
        }

        public static string FindName(Type type)
        {
            var name = type.Name;
            if (name.StartsWith("Mvx", StringComparison.Ordinal) && name.Length > 3)
            {
                name = name.Substring(3);
            }

            if (name.EndsWith("ValueConverter", StringComparison.Ordinal) && name.Length > "ValueConverter".Length)
            {
                name = name.Substring(0, name.Length - "ValueConverter".Length);
            }
            else if (name.EndsWith("Converter", StringComparison.Ordinal) && name.Length > "Converter".Length)
            {
                name = name.Substring(0, name.Length - "Converter".Length);
            }

            return name;
        }
    }
}
