// Stand-in for MvvmCross 5's MvvmCross.Localization: language binders over the registered text provider, and the "Language" value converter.
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);

        string GetText(string entryKey, params object[] args);
    }

    // Value: an IMvxLanguageBinder (or IMvxTextProvider); parameter: the key.
    public class MvxLanguageConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is IMvxLanguageBinder binder ? binder.GetText(parameter?.ToString())
                : value is IMvxTextProvider provider ? provider.GetText(null, null, parameter?.ToString())
                : parameter?.ToString();
    }
}
