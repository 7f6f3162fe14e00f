// Stand-in for MvvmCross 5's MvvmCross.Localization: language binders over the registered text provider, and the "Language" value converter.
using System;
using System.Globalization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Localization;

public interface IMvxTextProvider
{
    string GetText(string namespaceKey, string typeKey, string name);

    bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);
}

public interface IMvxLanguageBinder
{
    string GetText(string entryKey);

    string GetText(string entryKey, params object[] args);
}

public class MvxLanguageBinder : IMvxLanguageBinder
{
    private readonly string _namespaceName;
    private readonly string _typeName;

    public MvxLanguageBinder(string namespaceName = null, string typeName = null)
    {
        _namespaceName = namespaceName;
        _typeName = typeName;
    }

    public virtual string GetText(string entryKey)
        => Mvx.TryResolve<IMvxTextProvider>(out var provider) ? provider.GetText(_namespaceName, _typeName, entryKey) : entryKey;

    public virtual string GetText(string entryKey, params object[] args)
        => args == null || args.Length == 0 ? GetText(entryKey) : string.Format(CultureInfo.CurrentCulture, GetText(entryKey), args);
}

// Value: an IMvxLanguageBinder (or IMvxTextProvider); parameter: the key.
public class MvxLanguageConverter : MvxValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is IMvxLanguageBinder binder ? binder.GetText(parameter?.ToString())
            : value is IMvxTextProvider provider ? provider.GetText(null, null, parameter?.ToString())
            : parameter?.ToString();
}
