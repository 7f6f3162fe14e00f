using System.Globalization;
using MvvmCross.Platform.UI;
using MvvmCross.Plugins.Visibility;

namespace AppCore.Converters
{
    /// <summary>
    /// Visible when IsATrueValue says so, else Gone; Invisible instead of Gone only when the parameter is true
    /// (bool or "true"), since subclasses may use the parameter for their own data.
    /// </summary>
    public abstract class VisibilityValueConverter : MvxVisibilityValueConverter
    {
        protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
        {
            var hiddenInsteadOfCollapsed = parameter is bool flag ? flag : parameter is string text && bool.TryParse(text, out var parsed) && parsed;
            if (IsATrueValue(value, parameter, false))
            {
                return MvxVisibility.Visible;
            }

            return hiddenInsteadOfCollapsed ? MvxVisibility.Hidden : MvxVisibility.Collapsed;
        }
    }
}
