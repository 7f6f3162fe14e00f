// Stand-in for MvvmCross 5's JsonLocalization plugin (MvvmCross.Plugins.JsonLocalization): text providers filled from JSON resource files ({"Key":"Text"}).
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Json;
using MvvmCross.Plugins.ResourceLoader;

namespace MvvmCross.Plugins.JsonLocalization
{
    public interface IMvxTextProviderBuilder
    {
        IMvxTextProvider TextProvider { get; }

        void LoadResources(string whichLocalizationFolder);
    }

    public interface IMvxJsonDictionaryTextLoader
    {
        void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);

        void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson);
    }

    /// <summary>
    /// Texts kept under "namespace|type|name". A missing text is returned as its name (with a warning).
    /// </summary>
    public abstract class MvxDictionaryTextProvider : IMvxTextProvider
    {
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();

        protected MvxDictionaryTextProvider(bool maskErrors = true)
        {
            MaskErrors = maskErrors;
        }

        public bool MaskErrors { get; set; }

        protected static string MakeLookupKey(string namespaceKey, string typeKey, string name) => $"{namespaceKey}|{typeKey}|{name}";

        public void AddOrReplace(string namespaceKey, string typeKey, string name, string value)
        {
            lock (_entries)
            {
                _entries[MakeLookupKey(namespaceKey, typeKey, name)] = value;
            }
        }

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name)
        {
            lock (_entries)
            {
                return _entries.TryGetValue(MakeLookupKey(namespaceKey, typeKey, name), out textValue);
            }
        }

        public virtual string GetText(string namespaceKey, string typeKey, string name)
        {
            if (TryGetText(out var text, namespaceKey, typeKey, name))
            {
                return text;
            }

            if (!MaskErrors)
            {
                throw new KeyNotFoundException("No text for " + MakeLookupKey(namespaceKey, typeKey, name));
            }

            Mvx.Warning("No text for {0}", MakeLookupKey(namespaceKey, typeKey, name));
            return name;
        }

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            var format = GetText(namespaceKey, typeKey, name);
            return formatArgs == null || formatArgs.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, formatArgs);
        }
    }

    /// <summary>
    /// Loads JSON objects of key/text pairs through IMvxResourceLoader and IMvxJsonConverter.
    /// </summary>
    public class MvxJsonDictionaryTextProvider : MvxDictionaryTextProvider, IMvxJsonDictionaryTextLoader
    {
        public MvxJsonDictionaryTextProvider(bool maskErrors = true)
            : base(maskErrors)
        {
        }

        public void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
        {
            var loader = Mvx.Resolve<IMvxResourceLoader>();
            var json = loader.GetTextResource(resourcePath);
            if (string.IsNullOrEmpty(json))
            {
                throw new InvalidOperationException("Text resource not found: " + resourcePath);
            }

            LoadJsonFromText(namespaceKey, typeKey, json);
        }

        public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
        {
            var converter = Mvx.TryResolve<IMvxJsonConverter>(out var registered) ? registered : new MvxJsonConverter();
            var entries = converter.DeserializeObject<Dictionary<string, string>>(rawJson);
            foreach (var entry in entries)
            {
                AddOrReplace(namespaceKey, typeKey, entry.Key, entry.Value);
            }
        }
    }

    public class MvxContentJsonDictionaryTextProvider : MvxJsonDictionaryTextProvider
    {
        public MvxContentJsonDictionaryTextProvider(bool maskErrors = true)
            : base(maskErrors)
        {
        }
    }

    /// <summary>
    /// Builds a text provider from one JSON file per type key: "&lt;root&gt;/&lt;file&gt;.json", or
    /// "&lt;root&gt;/&lt;localization folder&gt;/&lt;file&gt;.json" for a localization (missing files are skipped there).
    /// The constructor loads the general texts.
    /// </summary>
    public abstract class MvxTextProviderBuilder : IMvxTextProviderBuilder
    {
        private readonly string _generalNamespaceKey;
        private readonly string _rootFolderForResources;
        private readonly MvxJsonDictionaryTextProvider _textProvider;

        protected MvxTextProviderBuilder(string generalNamespaceKey, string rootFolderForResources)
            : this(generalNamespaceKey, rootFolderForResources, new MvxContentJsonDictionaryTextProvider())
        {
        }

        protected MvxTextProviderBuilder(string generalNamespaceKey, string rootFolderForResources, MvxJsonDictionaryTextProvider textProvider)
        {
            _generalNamespaceKey = generalNamespaceKey;
            _rootFolderForResources = rootFolderForResources;
            _textProvider = textProvider;
            LoadResources(string.Empty);
        }

        public IMvxTextProvider TextProvider => _textProvider;

        protected abstract IDictionary<string, string> ResourceFiles { get; }

        public void LoadResources(string whichLocalizationFolder)
        {
            foreach (var file in ResourceFiles)
            {
                var path = GetResourceFilePath(whichLocalizationFolder, file.Value);
                try
                {
                    _textProvider.LoadJsonFromResource(_generalNamespaceKey, file.Key, path);
                }
                catch (Exception ex)
                {
                    if (string.IsNullOrEmpty(whichLocalizationFolder))
                    {
                        Mvx.Warning("Texts {0} could not be loaded: {1}", path, ex.Message);
                    }
                }
            }
        }

        protected virtual string GetResourceFilePath(string whichLocalizationFolder, string whichFile)
        {
            if (string.IsNullOrEmpty(whichLocalizationFolder))
            {
                return $"{_rootFolderForResources}/{whichFile}.json";
            }

            return $"{_rootFolderForResources}/{whichLocalizationFolder}/{whichFile}.json";
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (Mvx.TryResolve<IMvxPluginManager>(out var manager))
            {
                manager.EnsurePluginLoaded<Json.PluginLoader>();
                manager.EnsurePluginLoaded<ResourceLoader.PluginLoader>();
            }

            if (!Mvx.CanResolve<IMvxJsonDictionaryTextLoader>())
            {
                Mvx.RegisterSingleton<IMvxJsonDictionaryTextLoader>(() => new MvxContentJsonDictionaryTextProvider());
            }
        }
    }
}
