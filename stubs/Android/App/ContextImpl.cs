// Stand-in for Android's ContextImpl: the base context of the application and activities (resources, files, preferences, services).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
namespace Android.App
{
    internal sealed class ContextImpl : Context
    {
        private static readonly Resources _resources = new Resources();
        private static readonly AssetManager _assets = new AssetManager();
        private static readonly PackageManager _packageManager = new PackageManager();
        private static readonly ContentResolver _contentResolver = new ContentResolver();
        private static readonly Dictionary<string, SharedPreferences> _preferences = new Dictionary<string, SharedPreferences>();
        private static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();
        private readonly Context _application;
        private Context _outer;
        private Resources.Theme _theme;
        private int _themeResource;
        private LayoutInflater _inflater;
        public ContextImpl(Context application) => _application = application;
        public void SetOuterContext(Context outer) => _outer = outer;
        internal static void ResetShared()
        {
            lock (_preferences) { _preferences.Clear(); }
            lock (_services) { _services.Clear(); }
        }
        public override Context ApplicationContext => _application ?? Application.Context;
        public override AssetManager Assets => _assets;
        public override ContentResolver ContentResolver => _contentResolver;
        public override Java.IO.File FilesDir
        {
            get
            {
                var dir = AndroidHost.FilesDirectory;
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }
        public override PackageManager PackageManager => _packageManager;
        public override string PackageName => AndroidHost.PackageName;
        public override Resources Resources => _resources;
        public override Resources.Theme Theme
        {
            get
            {
                if (_theme == null)
                {
                    _theme = _resources.NewTheme();
                    var manifestTheme = ManifestTheme();
                    if (manifestTheme != null) { _theme.ApplyStyle(manifestTheme); }
                    if (_themeResource != 0) { _theme.ApplyStyle(_themeResource, true); }
                }
                return _theme;
            }
        }
        public override void SetTheme(int resid)
        {
            _themeResource = resid;
            if (_theme != null && resid != 0) { _theme.ApplyStyle(resid, true); }
        }
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (_preferences)
            {
                // The mode argument is ignored and values go to a JSON file under the files
                // directory. Android instead keeps an XML file in a shared_prefs directory beside
                // the files directory, not inside it.
                var path = Path.Combine(AndroidHost.FilesDirectory, "shared_prefs", (name ?? "null") + ".json");
                if (!_preferences.TryGetValue(path, out var prefs))
                {
                    prefs = new SharedPreferences(path);
                    _preferences[path] = prefs;
                }
                return prefs;
            }
        }
        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) { return _inflater ?? (_inflater = new PhoneLayoutInflater(_outer ?? this)); }
            lock (_services)
            {
                if (_services.TryGetValue(name, out var service)) { return service; }
                switch (name)
                {
                    case InputMethodService:
                        service = new Android.Views.InputMethods.InputMethodManager();
                        break;
                    case AccessibilityService:
                        service = new Android.Views.Accessibility.AccessibilityManager();
                        break;
                    case LocationService:
                        service = new Android.Locations.LocationManager();
                        break;
                        break;
                        break;
                    // Any service name other than the layout inflater and the three above gives
                    // null in this stub. Android also serves many other services, such as the
                    // window manager.
                    default:
                        return null;
                }
                _services[name] = service;
                return service;
            }
        }
        public override void StartActivity(Intent intent) => ActivityLauncher.Start(_outer ?? this, intent, -1);
        private static string ManifestTheme()
        {
            try
            {
                var manifest = AndroidHost.ManifestPath;
                if (manifest == null) { return null; }
                var doc = System.Xml.Linq.XDocument.Load(manifest);
                var app = doc.Root?.Element("application");
                var theme = app?.Attribute(System.Xml.Linq.XName.Get("theme", ResourceStore.AndroidNamespace))?.Value;
                return theme == null ? null : ResourceStore.StripReference(theme);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    internal static class ActivityLauncher
    {
        public static void Start(Context context, Intent intent, int requestCode)
        {
            if (intent == null) { throw new Java.Lang.NullPointerException("intent"); }
            var starter = AndroidHost.ActivityStarter;
            if (starter != null && starter(context, intent, requestCode)) { return; }
            // An intent that the host starter does not take is only recorded here. Android throws
            // ActivityNotFoundException when no activity matches, and for a non-activity context
            // it also requires the new-task flag.
            lock (AndroidHost.StartedExternalActivities) { AndroidHost.StartedExternalActivities.Add(intent); }
        }
    }
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string _path;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.Ordinal);
        public SharedPreferences(string path)
        {
            _path = path;
            Load();
        }
        public bool Contains(string key)
        {
            lock (_values) { return key != null && _values.ContainsKey(key); }
        }
        public ISharedPreferencesEditor Edit() => new Editor(this);
        public bool GetBoolean(string key, bool defValue) => Get(key) is bool v ? v : defValue;
        private object Get(string key)
        {
            lock (_values) { return key != null && _values.TryGetValue(key, out var value) ? value : null; }
        }
        private void Save(Dictionary<string, object> changes)
        {
            Dictionary<string, object> snapshot;
            lock (_values)
            {
                foreach (var pair in changes) { _values[pair.Key] = pair.Value; }
                snapshot = new Dictionary<string, object>(_values);
            }
            var json = new Dictionary<string, Dictionary<string, object>>();
            foreach (var pair in snapshot)
            {
                var type = pair.Value switch
                {
                    bool _ => "boolean",
                    int _ => "int",
                    long _ => "long",
                    float _ => "float",
                    List<string> _ => "set",
                    _ => "string",
                };
                json[pair.Key] = new Dictionary<string, object> { ["type"] = type, ["value"] = pair.Value };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            lock (this) { File.WriteAllText(_path, JsonSerializer.Serialize(json, new JsonSerializerOptions { WriteIndented = true })); }
        }
        private void Load()
        {
            if (!File.Exists(_path)) { return; }
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(_path)))
                {
                    foreach (var property in doc.RootElement.EnumerateObject())
                    {
                        var type = property.Value.GetProperty("type").GetString();
                        var value = property.Value.GetProperty("value");
                        object parsed;
                        switch (type)
                        {
                            case "boolean": parsed = value.GetBoolean(); break;
                            case "int": parsed = value.GetInt32(); break;
                            case "long": parsed = value.GetInt64(); break;
                            case "float": parsed = value.GetSingle(); break;
                            case "set":
                                var list = new List<string>();
                                foreach (var item in value.EnumerateArray()) { list.Add(item.GetString()); }
                                parsed = list;
                                break;
                            default: parsed = value.ValueKind == JsonValueKind.Null ? null : value.GetString(); break;
                        }
                        if (parsed != null) { _values[property.Name] = parsed; }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>(StringComparer.Ordinal);
            public Editor(SharedPreferences owner) => _owner = owner;
            /// <summary>
            /// Apply writes the file at once on the calling thread here, unlike Android, which
            /// commits to memory and writes to disk in the background.
            /// </summary>
            public void Apply() => _owner.Save(_changes);
            public bool Commit()
            {
                // Commit never returns false here, because a failed write throws out of Save.
                // Android returns false when the disk write fails.
                _owner.Save(_changes);
                return true;
            }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            private ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }
        }
    }
}
