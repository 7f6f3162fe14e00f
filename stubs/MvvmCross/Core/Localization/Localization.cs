// Stand-in for MvvmCross 5's MvvmCross.Localization: language binders over a text provider, and the "Language" value converter.
using System;
using System.Globalization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);

        string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);

        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);

        string GetText(string entryKey, params object[] args);
    }

    /// <summary>
    /// Looks texts up in the registered IMvxTextProvider under this binder's namespace and type keys.
    /// </summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;
        private IMvxTextProvider _textProvider;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public MvxLanguageBinder(Type type)
            : this(type.Namespace, type.Name)
        {
        }

        protected IMvxTextProvider TextProvider
        {
            get
            {
                if (_textProvider == null && Mvx.TryResolve<IMvxTextProvider>(out var provider))
                {
                    _textProvider = provider;
                }

                return _textProvider;
            }
        }

        public virtual string GetText(string entryKey) => GetText(_namespaceName, _typeName, entryKey);

        public virtual string GetText(string entryKey, params object[] args)
        {
            var format = GetText(entryKey);
            if (args == null || args.Length == 0 || format == null)
            {
                return format;
            }

            try
            {
                return string.Format(CultureInfo.CurrentCulture, format, args);
            }
            catch (FormatException)
            {
                Mvx.Warning("Text '{0}' of key {1} cannot be formatted", format, entryKey);
                return format;
            }
        }

        protected virtual string GetText(string namespaceKey, string typeKey, string entryKey)
        {
            var provider = TextProvider;
            if (provider == null)
            {
                Mvx.Warning("No IMvxTextProvider registered; key {0} shown as is", entryKey);
                return entryKey;
            }

            return provider.GetText(namespaceKey, typeKey, entryKey);
        }
    }

    /// <summary>
    /// Value: an IMvxLanguageBinder (or IMvxTextProvider); parameter: the key. Returns the text.
    /// </summary>
    public class MvxLanguageConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = parameter?.ToString();
            switch (value)
            {
                case IMvxLanguageBinder binder:
                    return binder.GetText(key);
                case IMvxTextProvider provider:
                    return provider.GetText(null, null, key);
            }

            if (Mvx.TryResolve<IMvxLanguageBinder>(out var registered))
            {
                return registered.GetText(key);
            }

            return key;
        }
    }
}
