// Stand-in for MvvmCross 5's MvxVisibility (MvvmCross.Platform.UI) and Visibility plugin, portable part (MvvmCross.Plugins.Visibility): the Visibility/InvertedVisibility converters.
using System;
using System.Globalization;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Platform.UI
{
    public enum MvxVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace MvvmCross.Plugins.Visibility
{
    /// <summary>
    /// Maps MvxVisibility to the platform's value (the Droid half maps Collapsed to Gone, Hidden to Invisible).
    /// </summary>
    public interface IMvxNativeVisibility
    {
        object ToNative(MvxVisibility visibility);
    }

    /// <summary>
    /// Converter base: decides an MvxVisibility, returns the native value when IMvxNativeVisibility is registered,
    /// else the MvxVisibility itself.
    /// </summary>
    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Convert(value, parameter, culture);
            if (targetType == typeof(MvxVisibility))
            {
                return visibility;
            }

            return Mvx.TryResolve<IMvxNativeVisibility>(out var native) ? native.ToNative(visibility) : visibility;
        }

        protected abstract MvxVisibility Convert(object value, object parameter, CultureInfo culture);
    }

    public abstract class MvxBaseVisibilityValueConverter<T> : MvxBaseVisibilityValueConverter
    {
        protected sealed override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            if (value is T typed)
            {
                return Convert(typed, parameter, culture);
            }

            return Convert(default(T), parameter, culture);
        }

        protected abstract MvxVisibility Convert(T value, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// True values (see IsATrueValue) are Visible; others Collapsed, or Hidden when the parameter is true.
    /// </summary>
    public class MvxVisibilityValueConverter : MvxBaseVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            var hiddenInsteadOfCollapsed = parameter.ConvertToBoolean();
            return IsATrueValue(value, parameter, false)
                ? MvxVisibility.Visible
                : hiddenInsteadOfCollapsed ? MvxVisibility.Hidden : MvxVisibility.Collapsed;
        }

        /// <summary>
        /// null gives defaultValue; false, zero and "" are false; other values are true.
        /// </summary>
        protected virtual bool IsATrueValue(object value, object parameter, bool defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }

            return value.ConvertToBoolean();
        }
    }

    public class MvxInvertedVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            var hiddenInsteadOfCollapsed = parameter.ConvertToBoolean();
            return IsATrueValue(value, parameter, false)
                ? hiddenInsteadOfCollapsed ? MvxVisibility.Hidden : MvxVisibility.Collapsed
                : MvxVisibility.Visible;
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (Mvx.TryResolve<IMvxPluginManager>(out var manager))
            {
                manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
            }

            Mvx.CallbackWhenRegistered<IMvxValueConverterRegistry>(registry =>
            {
                registry.AddOrOverwrite("Visibility", new MvxVisibilityValueConverter());
                registry.AddOrOverwrite("InvertedVisibility", new MvxInvertedVisibilityValueConverter());
            });
        }
    }
}
