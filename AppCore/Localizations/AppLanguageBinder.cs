/*
 * Texts are looked up per call. GetText asks the IoC container for a text provider every time, so
 * a provider registered later takes effect at once, and the built-in provider is created only when
 * it is first needed.
 */
using System;
using System.Globalization;
using MvvmCross.Localization;
using MvvmCross.Platform;

namespace AppCore.Localizations
{
    /// <summary>
    /// Language binder of the app's texts: the registered IMvxTextProvider, or the texts shipped in this assembly
    /// when none is registered.
    /// </summary>
    public class AppLanguageBinder : IMvxLanguageBinder
    {
        /// <summary>
        /// Shared by all binders, so the embedded JSON is parsed at most once per process.
        /// </summary>
        private static readonly Lazy<AppTextProvider> BuiltIn = new Lazy<AppTextProvider>(() => new AppTextProvider());
        private readonly string _namespaceKey;
        private readonly string _typeKey;

        public AppLanguageBinder(string namespaceKey = TextProviderConstants.GeneralNamespace, string typeKey = TextProviderConstants.TypeKey)
        {
            _namespaceKey = namespaceKey;
            _typeKey = typeKey;
        }

        /// <summary>
        /// When no binder is registered, each call returns a new default binder.
        /// </summary>
        public static IMvxLanguageBinder Current
            => Mvx.TryResolve<IMvxLanguageBinder>(out var binder) && binder != null ? binder : new AppLanguageBinder();

        public string GetText(string entryKey)
        {
            var provider = Mvx.TryResolve<IMvxTextProvider>(out var registered) && registered != null ? registered : BuiltIn.Value;
            return provider.GetText(_namespaceKey, _typeKey, entryKey);
        }

        public string GetText(string entryKey, params object[] args)
        {
            var format = GetText(entryKey);
            // A missing text, no arguments or a null array all return the text as is.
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
                // A text whose placeholders do not match the arguments, such as {1} with one
                // argument, is shown unformatted instead of throwing.
                return format;
            }
        }
    }
}
