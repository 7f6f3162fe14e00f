// Stand-in for MvvmCross 5's Visibility plugin, portable part (MvvmCross.Plugins.Visibility): the Visibility/InvertedVisibility converters over IMvxNativeVisibility.
using System;
using System.Globalization;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Plugins.Visibility
{
    public interface IMvxNativeVisibility
    {
        object ToNative(MvxVisibility visibility);
    }

    // True values are Visible; others Collapsed, or Hidden when the parameter is true. The result is the native value when IMvxNativeVisibility is registered.
    public class MvxVisibilityValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Convert(value, parameter, culture);
            return Mvx.TryResolve<IMvxNativeVisibility>(out var native) ? native.ToNative(visibility) : visibility;
        }

        protected virtual MvxVisibility Convert(object value, object parameter, CultureInfo culture)
            => IsATrueValue(value, parameter, false) ? MvxVisibility.Visible : parameter.ConvertToBoolean() ? MvxVisibility.Hidden : MvxVisibility.Collapsed;

        protected virtual bool IsATrueValue(object value, object parameter, bool defaultValue) => value == null ? defaultValue : value.ConvertToBoolean();
    }

    public class MvxInvertedVisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
            => !IsATrueValue(value, parameter, false) ? MvxVisibility.Visible : parameter.ConvertToBoolean() ? MvxVisibility.Hidden : MvxVisibility.Collapsed;
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
            Mvx.CallbackWhenRegistered<IMvxValueConverterRegistry>(registry =>
            {
                registry.AddOrOverwrite("Visibility", new MvxVisibilityValueConverter());
                registry.AddOrOverwrite("InvertedVisibility", new MvxInvertedVisibilityValueConverter());
            });
        }
    }
}
