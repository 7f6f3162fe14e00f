/*
 * At construction, loads one language's flat key-to-text JSON from an embedded resource into an
 * ordinal dictionary. It falls back to the default language when the requested language has no
 * resource or no entries. Lookups ignore the namespace and type keys, and a missing key returns
 * the key itself, so an absent text appears on screen as its key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using MvvmCross.Localization;

namespace AppCore.Localizations
{
    /// <summary>
    /// Serves the language texts shipped in this assembly (Localizations/Text/&lt;language&gt;.json).
    /// </summary>
    public class AppTextProvider : IMvxTextProvider
    {
        private const string ResourcePrefix = "AppCore.Localizations.Text.";
        private readonly IDictionary<string, string> _texts;

        public AppTextProvider()
            : this(TextProviderConstants.DefaultLanguage)
        {
        }

        public AppTextProvider(string language)
        {
            _texts = Load(language);
            // Also covers a resource that exists but holds no entries.
            if (_texts.Count == 0 && language != TextProviderConstants.DefaultLanguage)
            {
                _texts = Load(TextProviderConstants.DefaultLanguage);
            }
        }

        public string GetText(string namespaceKey, string typeKey, string name) => TryGetText(out var text, namespaceKey, typeKey, name) ? text : name;

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name)
        {
            textValue = null;
            // A null name counts as not found, so the dictionary lookup is never reached with a
            // null key.
            return name != null && _texts.TryGetValue(name, out textValue);
        }

        private static IDictionary<string, string> Load(string language)
        {
            var texts = new Dictionary<string, string>(StringComparer.Ordinal);
            var assembly = typeof(AppTextProvider).GetTypeInfo().Assembly;
            // The name is built from the prefix, the language and ".json", for example
            // AppCore.Localizations.Text.en.json.
            using (var stream = assembly.GetManifestResourceStream(ResourcePrefix + language + ".json"))
            {
                if (stream == null)
                {
                    return texts;
                }

                using (var reader = new StreamReader(stream))
                {
                    // Comments and trailing commas are tolerated; malformed JSON throws out of the
                    // constructor.
                    var values = JsonSerializer.Deserialize<Dictionary<string, string>>(reader.ReadToEnd(), new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                    foreach (var pair in values ?? new Dictionary<string, string>())
                    {
                        // Keys are compared ordinally, so home_welcome and Home_Welcome are
                        // different entries.
                        texts[pair.Key] = pair.Value;
                    }
                }
            }

            return texts;
        }
    }
}
