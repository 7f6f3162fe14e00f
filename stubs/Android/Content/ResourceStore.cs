// Stand-in for Android's compiled resource table: reads the app's Resources folder (values/*.xml, layout/, menu/, ...) at run time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;
namespace Android.Content.Res
{
    internal static class ResourceStore
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        public const string AutoNamespace = "http://schemas.android.com/apk/res-auto";
        private static readonly object _lock = new object();
        private static string _loadedFrom;
        private static Dictionary<string, Dictionary<string, string>> _values;
        private static Dictionary<string, string[]> _arrays;
        private static Dictionary<string, StyleEntry> _styles;
        private static readonly Dictionary<string, string> _kindByFolder = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["string"] = "String",
            ["color"] = "Color",
            ["dimen"] = "Dimension",
            ["drawable"] = "Drawable",
            ["mipmap"] = "Mipmap",
            ["layout"] = "Layout",
            ["id"] = "Id",
            ["style"] = "Style",
            ["attr"] = "Attribute",
            ["bool"] = "Boolean",
            ["integer"] = "Integer",
            ["menu"] = "Menu",
            ["anim"] = "Animation",
            ["animator"] = "Animator",
            ["transition"] = "Transition",
            ["array"] = "Array",
            ["xml"] = "Xml",
            ["raw"] = "Raw",
            ["font"] = "Font",
            ["plurals"] = "Plurals",
            ["styleable"] = "Styleable",
        };
        public sealed class StyleEntry
        {
            public string Name;
            public string Parent;
            public Dictionary<string, string> Items = new Dictionary<string, string>(StringComparer.Ordinal);
        }
        public static string KindOf(string type) => _kindByFolder.TryGetValue(type, out var kind) ? kind : type;
        public static string TypeOf(string kind)
        {
            foreach (var pair in _kindByFolder)
            {
                if (pair.Value == kind) { return pair.Key; }
            }
            return kind.ToLowerInvariant();
        }
        public static string GetValue(string type, string name)
        {
            Load();
            if (name == null) { return null; }
            if (_values.TryGetValue(type, out var map) && (map.TryGetValue(name, out var value) || map.TryGetValue(name.Replace('.', '_'), out value)))
            {
                return value;
            }
            return null;
        }
        public static StyleEntry GetStyle(string name)
        {
            Load();
            if (name == null) { return null; }
            if (_styles.TryGetValue(name, out var style) || _styles.TryGetValue(name.Replace('_', '.'), out style)) { return style; }
            return _styles.Values.FirstOrDefault(s => string.Equals(s.Name.Replace('.', '_'), name.Replace('.', '_'), StringComparison.OrdinalIgnoreCase));
        }
        public static IEnumerable<StyleEntry> StyleChain(string name)
        {
            var seen = new HashSet<string>();
            var style = GetStyle(name);
            while (style != null && seen.Add(style.Name))
            {
                yield return style;
                var parent = style.Parent;
                if (string.IsNullOrEmpty(parent))
                {
                    var dot = style.Name.LastIndexOf('.');
                    parent = dot > 0 ? style.Name.Substring(0, dot) : null;
                }
                else { parent = StripReference(parent); }
                style = parent == null ? null : GetStyle(parent);
            }
        }
        public static string GetStyleItem(string styleName, string attrName)
        {
            foreach (var style in StyleChain(styleName))
            {
                if (style.Items.TryGetValue(attrName, out var value)) { return value; }
            }
            return null;
        }
        public static string FindFile(string folder, string name)
        {
            var root = AndroidHost.ResourcesDirectory;
            if (root == null || name == null || !Directory.Exists(root)) { return null; }
            foreach (var dir in Directory.GetDirectories(root))
            {
                var dirName = Path.GetFileName(dir);
                if (!string.Equals(dirName, folder, StringComparison.OrdinalIgnoreCase)) { continue; }
                foreach (var file in Directory.GetFiles(dir))
                {
                    if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) { return file; }
                }
            }
            // A qualified folder such as drawable-hdpi is used only when the unqualified folder
            // has no match, and the first one found in directory order wins; Android instead picks
            // the variant that best matches the device configuration.
            foreach (var dir in Directory.GetDirectories(root))
            {
                var dirName = Path.GetFileName(dir);
                if (!dirName.StartsWith(folder + "-", StringComparison.OrdinalIgnoreCase)) { continue; }
                foreach (var file in Directory.GetFiles(dir))
                {
                    if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) { return file; }
                }
            }
            return null;
        }
        public static string FindFile(int id, string folder)
        {
            var name = AndroidHost.GetResourceName(id);
            return name == null ? null : FindFile(folder, name);
        }
        public static bool TryParseReference(string value, out string type, out string name)
        {
            type = null;
            name = null;
            if (string.IsNullOrEmpty(value) || (value[0] != '@' && value[0] != '?')) { return false; }
            var body = value.Substring(1).TrimStart('+', '*');
            if (value[0] == '?')
            {
                var slash = body.IndexOf('/');
                name = slash >= 0 ? body.Substring(slash + 1) : body;
                var isAndroid = body.StartsWith("android:", StringComparison.Ordinal);
                if (isAndroid && slash < 0) { name = body.Substring("android:".Length); }
                type = isAndroid ? "?android:attr" : "?attr";
                return true;
            }
            var sep = body.IndexOf('/');
            if (sep < 0) { return false; }
            type = body.Substring(0, sep);
            name = body.Substring(sep + 1);
            var colon = type.IndexOf(':');
            if (colon >= 0)
            {
                var pkg = type.Substring(0, colon);
                type = type.Substring(colon + 1);
                if (pkg == "android") { type = "android:" + type; }
            }
            return true;
        }
        public static string StripReference(string value)
        {
            if (TryParseReference(value, out _, out var name)) { return name; }
            return value;
        }
        public static int ReferenceId(string value)
        {
            if (!TryParseReference(value, out var type, out var name)) { return 0; }
            if (type.StartsWith("android:", StringComparison.Ordinal)) { return Android.Resource.GetFrameworkId(type.Substring(8), name); }
            if (type == "?attr") { return AndroidHost.GetResourceId("Attribute", name); }
            if (type == "?android:attr") { return Android.Resource.GetFrameworkId("attr", name); }
            return AndroidHost.GetResourceId(KindOf(type), name);
        }
        public static string ResolveValue(string value, Resources.Theme theme, int depth = 0)
        {
            while (depth++ < 20 && TryParseReference(value, out var type, out var name))
            {
                if (type == "?attr" || type == "?android:attr")
                {
                    var attrName = type == "?android:attr" ? "android:" + name : name;
                    var themed = theme?.GetItem(attrName);
                    if (themed == null) { return null; }
                    value = themed;
                    continue;
                }
                // Only a few framework colours and strings are known here, so any other @android:
                // reference comes back as the unresolved reference text, while Android resolves
                // every public framework resource.
                if (type.StartsWith("android:", StringComparison.Ordinal)) { return FrameworkValue(type.Substring(8), name) ?? value; }
                if (type == "drawable" || type == "mipmap" || type == "layout" || type == "style" || type == "id" || type == "anim" || type == "menu" || type == "transition" || type == "font" || type == "xml" || type == "raw" || type == "animator")
                {
                    if (type == "drawable")
                    {
                        var colorValue = GetValue("drawable", name);
                        if (colorValue != null)
                        {
                            value = colorValue;
                            continue;
                        }
                    }
                    return value;
                }
                var next = GetValue(type, name);
                if (next == null) { return type == "color" ? ColorFromFile(name) ?? value : value; }
                value = next;
            }
            return value;
        }
        /// <summary>
        /// Covers just white, black, transparent, ok and cancel; Android's framework table holds
        /// thousands of entries.
        /// </summary>
        public static string FrameworkValue(string type, string name) => (type + "/" + name) switch
        {
            "color/white" => "#FFFFFFFF",
            "color/black" => "#FF000000",
            "color/transparent" => "#00000000",
            "string/ok" => "OK",
            "string/cancel" => "Cancel",
            _ => null,
        };
        private static string ColorFromFile(string name)
        {
            var file = FindFile("color", name);
            if (file == null) { return null; }
            try
            {
                var doc = XDocument.Load(file);
                var items = doc.Root?.Elements("item").ToList() ?? new List<XElement>();
                var plain = items.LastOrDefault(e => !e.Attributes().Any(a => a.Name.LocalName.StartsWith("state_", StringComparison.Ordinal))) ?? items.FirstOrDefault();
                return plain?.Attribute(XName.Get("color", AndroidNamespace))?.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static bool TryParseColor(string value, out int color)
        {
            color = 0;
            if (string.IsNullOrEmpty(value) || value[0] != '#') { return false; }
            var hex = value.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) { hex = string.Concat(hex.Select(c => new string(c, 2))); }
            if (hex.Length == 6) { hex = "FF" + hex; }
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb)) { return false; }
            color = unchecked((int)argb);
            return true;
        }
        /// <summary>
        /// Only dip, dp, sp and px are recognised, so values in pt, in or mm fail to parse, unlike
        /// Android. A bare number with no unit is taken as pixels, while Android's resource
        /// compiler rejects a dimension without a unit.
        /// </summary>
        public static bool TryParseDimension(string value, Android.Util.DisplayMetrics metrics, out float pixels)
        {
            pixels = 0;
            if (string.IsNullOrEmpty(value)) { return false; }
            value = value.Trim();
            var units = new[] { "dip", "dp", "sp", "px" };
            foreach (var unit in units)
            {
                if (value.EndsWith(unit, StringComparison.OrdinalIgnoreCase) && float.TryParse(value.Substring(0, value.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                {
                    switch (unit)
                    {
                        case "dip":
                        case "dp": pixels = number * metrics.Density; break;
                        case "sp": pixels = number * metrics.ScaledDensity; break;
                        case "px": pixels = number; break;
                    }
                    return true;
                }
            }
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var plain))
            {
                pixels = plain;
                return true;
            }
            return false;
        }
        public static string UnescapeString(string raw)
        {
            if (raw == null) { return null; }
            var text = raw;
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') { text = text.Substring(1, text.Length - 2); }
            return text.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\?", "?");
        }
        private static void Load()
        {
            lock (_lock)
            {
                var root = AndroidHost.ResourcesDirectory ?? string.Empty;
                if (_values != null && _loadedFrom == root) { return; }
                var values = new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
                var arrays = new Dictionary<string, string[]>(StringComparer.Ordinal);
                var styles = new Dictionary<string, StyleEntry>(StringComparer.Ordinal);
                // Reads only the unqualified values folder, so folders such as values-night or
                // values-v21 are never loaded, whereas Android overlays them by configuration.
                var folder = Path.Combine(root, "values");
                if (root.Length > 0 && Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        ReadValues(file, values, arrays, styles);
                    }
                }
                _values = values;
                _arrays = arrays;
                _styles = styles;
                _loadedFrom = root;
            }
        }
        private static void ReadValues(string file, Dictionary<string, Dictionary<string, string>> values, Dictionary<string, string[]> arrays, Dictionary<string, StyleEntry> styles)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(file, LoadOptions.PreserveWhitespace);
            }
            catch (Exception)
            {
                return;
            }
            if (doc.Root == null) { return; }
            foreach (var element in doc.Root.Elements())
            {
                var name = element.Attribute("name")?.Value;
                if (name == null) { continue; }
                var tag = element.Name.LocalName;
                if (tag == "item") { tag = element.Attribute("type")?.Value ?? "item"; }
                switch (tag)
                {
                    case "style":
                        var style = new StyleEntry { Name = name, Parent = element.Attribute("parent")?.Value };
                        foreach (var item in element.Elements("item"))
                        {
                            var itemName = item.Attribute("name")?.Value;
                            if (itemName != null) { style.Items[itemName] = item.Value.Trim(); }
                        }
                        styles[name] = style;
                        break;
                    case "string-array":
                    case "integer-array":
                    case "array":
                        arrays[name] = element.Elements("item").Select(i => UnescapeString(i.Value.Trim())).ToArray();
                        break;
                    case "declare-styleable":
                    case "attr":
                    case "eat-comment":
                        break;
                    case "plurals":
                        // Only the "other" quantity is kept (or the first item if it is missing),
                        // so every count gets the same text, unlike Android, which picks the item
                        // by the locale's plural rules.
                        var other = element.Elements("item").FirstOrDefault(i => i.Attribute("quantity")?.Value == "other") ?? element.Elements("item").FirstOrDefault();
                        Put(values, "plurals", name, UnescapeString(other?.Value.Trim()));
                        break;
                    case "string":
                        Put(values, "string", name, UnescapeString(InnerText(element)));
                        break;
                    default:
                        Put(values, tag, name, element.Value.Trim());
                        break;
                }
            }
        }
        private static string InnerText(XElement element)
        {
            var text = string.Concat(element.Nodes().Select(n => n is XText t ? t.Value : n is XElement e ? e.Value : string.Empty));
            return text.Trim();
        }
        private static void Put(Dictionary<string, Dictionary<string, string>> values, string type, string name, string value)
        {
            if (!values.TryGetValue(type, out var map))
            {
                map = new Dictionary<string, string>(StringComparer.Ordinal);
                values[type] = map;
            }
            map[name] = value;
        }
    }
}
