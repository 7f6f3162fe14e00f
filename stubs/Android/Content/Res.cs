// Stand-in for Mono.Android's Android.Content.Res: Resources, Theme, TypedArray, AssetManager, ColorStateList, Configuration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>The app's resources: strings, colours, dimensions, drawables (blank placeholders), read from the Resources folder.</summary>
    public class Resources : Java.Lang.Object
    {
        private static Resources _system;

        public Resources()
        {
        }

        public static Resources System => _system ?? (_system = new Resources());

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        public AssetManager Assets { get; } = new AssetManager();

        public Theme NewTheme() => new Theme(this);

        public string GetString(int id)
        {
            var name = NameOf(id, "String");
            var value = ResourceStore.GetValue("string", name);
            if (value == null)
            {
                throw new NotFoundException("String resource ID #0x" + id.ToString("x") + (name != null ? " (" + name + ")" : string.Empty));
            }
            return ResourceStore.ResolveValue(value, null);
        }

        public string GetString(int id, params object[] formatArgs) => FormatAndroid(GetString(id), formatArgs);

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => FormatAndroid(GetString(id), formatArgs);

        public Java.Lang.ICharSequence GetText(int id) => new Java.Lang.String(GetString(id));

        public string[] GetStringArray(int id) => ResourceStore.GetArray(NameOf(id, "Array")) ?? throw new NotFoundException("Array resource ID #0x" + id.ToString("x"));

        public string GetQuantityString(int id, int quantity, params object[] formatArgs)
        {
            var value = ResourceStore.GetValue("plurals", NameOf(id, "Plurals")) ?? string.Empty;
            return FormatAndroid(value, formatArgs);
        }

        public Color GetColor(int id) => new Color(GetColorInt(id));

        public Color GetColor(int id, Theme theme) => GetColor(id);

        public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));

        public float GetDimension(int id) => DimensionOf(id);

        public int GetDimensionPixelSize(int id)
        {
            var value = DimensionOf(id);
            var size = (int)(value + 0.5f);
            return size == 0 && value > 0 ? 1 : size;
        }

        public int GetDimensionPixelOffset(int id) => (int)DimensionOf(id);

        public bool GetBoolean(int id) => string.Equals(ResourceStore.ResolveValue(ResourceStore.GetValue("bool", NameOf(id, "Boolean")), null), "true", StringComparison.OrdinalIgnoreCase);

        public int GetInteger(int id) => int.TryParse(ResourceStore.ResolveValue(ResourceStore.GetValue("integer", NameOf(id, "Integer")), null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : throw new NotFoundException("Integer resource ID #0x" + id.ToString("x"));

        public Drawable GetDrawable(int id) => CreateDrawable(id, null);

        public Drawable GetDrawable(int id, Theme theme) => CreateDrawable(id, theme);

        public string GetResourceName(int id)
        {
            var entry = AndroidHost.GetResourceEntry(id);
            return entry == null ? null : AndroidHost.PackageName + ":" + ResourceStore.TypeOf(entry.Value.Key) + "/" + entry.Value.Value;
        }

        public string GetResourceEntryName(int id) => AndroidHost.GetResourceName(id);

        /// <summary>The id of a resource by name and type ("drawable", "color", ...); 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name == null)
            {
                return 0;
            }
            var type = defType;
            var colon = name.IndexOf(':');
            if (colon >= 0)
            {
                name = name.Substring(colon + 1);
            }
            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                type = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            if (type == null)
            {
                return 0;
            }
            var kind = ResourceStore.KindOf(type);
            var id = AndroidHost.GetResourceId(kind, name);
            return id;
        }

        public Stream OpenRawResource(int id)
        {
            var file = ResourceStore.FindFile(id, "raw") ?? throw new NotFoundException("Raw resource ID #0x" + id.ToString("x"));
            return File.OpenRead(file);
        }

        internal static string NameOf(int id, string kind)
        {
            var entry = AndroidHost.GetResourceEntry(id);
            if (entry == null)
            {
                return null;
            }
            return entry.Value.Value;
        }

        internal int GetColorInt(int id)
        {
            var entry = AndroidHost.GetResourceEntry(id);
            string value = null;
            if (entry != null)
            {
                value = ResourceStore.ResolveValue("@" + ResourceStore.TypeOf(entry.Value.Key) + "/" + entry.Value.Value, null);
            }
            else
            {
                var framework = Android.Resource.GetFrameworkName(id);
                if (framework != null)
                {
                    value = ResourceStore.FrameworkValue(framework.Value.Key, framework.Value.Value);
                }
            }
            if (value != null && ResourceStore.TryParseColor(value, out var color))
            {
                return color;
            }
            throw new NotFoundException("Color resource ID #0x" + id.ToString("x") + (entry != null ? " (" + entry.Value.Value + ")" : string.Empty));
        }

        internal float DimensionOf(int id)
        {
            var entry = AndroidHost.GetResourceEntry(id);
            var value = entry == null ? null : ResourceStore.ResolveValue("@dimen/" + entry.Value.Value, null);
            if (value != null && ResourceStore.TryParseDimension(value, DisplayMetrics, out var pixels))
            {
                return pixels;
            }
            throw new NotFoundException("Dimension resource ID #0x" + id.ToString("x") + (entry != null ? " (" + entry.Value.Value + ")" : string.Empty));
        }

        internal Drawable CreateDrawable(int id, Theme theme)
        {
            if (id == 0)
            {
                throw new NotFoundException("Resource ID #0x0");
            }
            var entry = AndroidHost.GetResourceEntry(id);
            var name = entry?.Value ?? Android.Resource.GetFrameworkName(id)?.Value;
            if (entry != null && entry.Value.Key == "Color")
            {
                return new ColorDrawable(new Color(GetColorInt(id))) { ResourceName = name };
            }
            var colorValue = entry == null ? null : ResourceStore.ResolveValue("@drawable/" + entry.Value.Value, theme);
            if (colorValue != null && ResourceStore.TryParseColor(colorValue, out var color))
            {
                return new ColorDrawable(new Color(color)) { ResourceName = name };
            }
            return new BitmapDrawable(this, Bitmap.CreateBitmap(48, 48, Bitmap.Config.Argb8888)) { ResourceName = name };
        }

        /// <summary>Formats a string resource: Java %s/%d/%1$s placeholders filled from the arguments.</summary>
        internal static string FormatAndroid(string format, object[] args)
        {
            if (format == null || args == null || args.Length == 0)
            {
                return format;
            }
            var result = new global::System.Text.StringBuilder();
            var next = 0;
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                if (c != '%' || i + 1 >= format.Length)
                {
                    result.Append(c);
                    continue;
                }
                if (format[i + 1] == '%')
                {
                    result.Append('%');
                    i++;
                    continue;
                }
                if (format[i + 1] == 'n')
                {
                    result.Append('\n');
                    i++;
                    continue;
                }
                var j = i + 1;
                var index = -1;
                var start = j;
                while (j < format.Length && char.IsDigit(format[j]))
                {
                    j++;
                }
                if (j < format.Length && format[j] == '$' && j > start)
                {
                    index = int.Parse(format.Substring(start, j - start), CultureInfo.InvariantCulture) - 1;
                    j++;
                }
                else
                {
                    j = start;
                }
                var flagsStart = j;
                while (j < format.Length && "-#+ 0,(.0123456789".IndexOf(format[j]) >= 0)
                {
                    j++;
                }
                if (j >= format.Length)
                {
                    result.Append(format, i, format.Length - i);
                    break;
                }
                var spec = format.Substring(flagsStart, j - flagsStart);
                var conversion = format[j];
                var arg = index >= 0 ? (index < args.Length ? args[index] : null) : (next < args.Length ? args[next++] : null);
                result.Append(FormatOne(arg, spec, conversion));
                i = j;
            }
            return result.ToString();
        }

        private static string FormatOne(object arg, string spec, char conversion)
        {
            if (arg is Java.Lang.Number number)
            {
                arg = number is Java.Lang.Integer || number is Java.Lang.Long ? (object)number.LongValue() : number.DoubleValue();
            }
            else if (arg is Java.Lang.Object javaObject && !(arg is Java.Lang.Number))
            {
                arg = javaObject.ToString();
            }
            var precision = -1;
            var dot = spec.IndexOf('.');
            if (dot >= 0 && int.TryParse(spec.Substring(dot + 1), out var p))
            {
                precision = p;
            }
            switch (char.ToLowerInvariant(conversion))
            {
                case 'd':
                    return Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(spec.Contains(",") ? "N0" : "D", CultureInfo.InvariantCulture);
                case 'f':
                    return Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString((spec.Contains(",") ? "N" : "F") + (precision >= 0 ? precision : 6), CultureInfo.InvariantCulture);
                case 'x':
                    return Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(conversion == 'X' ? "X" : "x", CultureInfo.InvariantCulture);
                case 'c':
                    return Convert.ToString(arg, CultureInfo.InvariantCulture);
                case 'b':
                    return arg == null ? "false" : (arg is bool b ? (b ? "true" : "false") : "true");
                default:
                    var text = arg is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : arg?.ToString() ?? "null";
                    if (arg is bool flag)
                    {
                        text = flag ? "true" : "false";
                    }
                    return precision >= 0 && text.Length > precision ? text.Substring(0, precision) : text;
            }
        }

        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException()
            {
            }

            public NotFoundException(string message)
                : base(message)
            {
            }
        }

        /// <summary>The theme: a style name whose items (and parents') give the values of theme attributes.</summary>
        public sealed class Theme : Java.Lang.Object
        {
            private readonly List<string> _styles = new List<string>();

            internal Theme(Resources resources)
            {
                Resources = resources;
            }

            public Resources Resources { get; }

            /// <summary>The applied styles, last applied first.</summary>
            internal IReadOnlyList<string> Styles => _styles;

            public void ApplyStyle(int resId, bool force)
            {
                var name = AndroidHost.GetResourceName(resId);
                if (name != null)
                {
                    ApplyStyle(name);
                }
            }

            internal void ApplyStyle(string styleName)
            {
                _styles.Remove(styleName);
                _styles.Insert(0, styleName);
            }

            public void SetTo(Theme other)
            {
                _styles.Clear();
                _styles.AddRange(other._styles);
            }

            /// <summary>The raw value of a theme attribute by name ("colorPrimary", "android:textColor"); null when unset.</summary>
            internal string GetItem(string attrName)
            {
                foreach (var style in _styles)
                {
                    var value = ResourceStore.GetStyleItem(style, attrName);
                    if (value == null && !attrName.StartsWith("android:", StringComparison.Ordinal))
                    {
                        value = ResourceStore.GetStyleItem(style, "android:" + attrName);
                    }
                    if (value != null)
                    {
                        return value;
                    }
                }
                return null;
            }

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                var attrName = AttributeName(resid);
                if (attrName == null)
                {
                    return false;
                }
                var raw = GetItem(attrName);
                if (raw == null)
                {
                    return false;
                }
                outValue.Fill(raw, this, resolveRefs, Resources);
                return true;
            }

            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(Resources, this, attrs, null, null);

            public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => new TypedArray(Resources, this, attrs, null, AndroidHost.GetResourceName(resid));

            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                string defStyle = null;
                if (defStyleAttr != 0)
                {
                    var attrName = AttributeName(defStyleAttr);
                    var raw = attrName == null ? null : GetItem(attrName);
                    if (raw != null)
                    {
                        defStyle = ResourceStore.StripReference(raw);
                    }
                }
                if (defStyle == null && defStyleRes != 0)
                {
                    defStyle = AndroidHost.GetResourceName(defStyleRes);
                }
                return new TypedArray(Resources, this, attrs, set, defStyle);
            }

            /// <summary>The name of an attribute id: the app's ("olo_color_background") or a framework one ("android:textColor").</summary>
            internal static string AttributeName(int attrId)
            {
                var entry = AndroidHost.GetResourceEntry(attrId);
                if (entry != null && entry.Value.Key == "Attribute")
                {
                    return entry.Value.Value;
                }
                var framework = Android.Resource.GetFrameworkName(attrId);
                if (framework != null && framework.Value.Key == "attr")
                {
                    return "android:" + framework.Value.Value;
                }
                return entry?.Value;
            }
        }
    }

    /// <summary>Values of the attributes a styleable lists, from an element's attributes, its style, the default style and the theme.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly Resources _resources;
        private readonly Resources.Theme _theme;
        private readonly string[] _raw;

        internal TypedArray(Resources resources, Resources.Theme theme, int[] attrs, IAttributeSet set, string defStyle)
        {
            _resources = resources;
            _theme = theme;
            attrs = attrs ?? new int[0];
            _raw = new string[attrs.Length];
            var elementStyle = set?.GetAttributeValue(null, "style");
            elementStyle = elementStyle == null ? null : ResourceStore.StripReference(elementStyle);
            for (var i = 0; i < attrs.Length; i++)
            {
                var name = Resources.Theme.AttributeName(attrs[i]);
                if (name == null)
                {
                    continue;
                }
                string value = null;
                if (set != null)
                {
                    value = name.StartsWith("android:", StringComparison.Ordinal)
                        ? set.GetAttributeValue(ResourceStore.AndroidNamespace, name.Substring(8))
                        : set.GetAttributeValue(ResourceStore.AutoNamespace, name);
                }
                if (value == null && elementStyle != null)
                {
                    value = ResourceStore.GetStyleItem(elementStyle, name);
                }
                if (value == null && defStyle != null)
                {
                    value = ResourceStore.GetStyleItem(defStyle, name);
                }
                if (value == null)
                {
                    value = theme?.GetItem(name);
                }
                _raw[i] = value;
            }
        }

        public int Length() => _raw.Length;

        public int IndexCount => _raw.Count(r => r != null);

        public int GetIndex(int at)
        {
            var n = -1;
            for (var i = 0; i < _raw.Length; i++)
            {
                if (_raw[i] != null && ++n == at)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool HasValue(int index) => Raw(index) != null;

        public string GetString(int index)
        {
            var value = Resolved(index);
            return value == null ? null : ResourceStore.UnescapeString(value);
        }

        public Java.Lang.ICharSequence GetText(int index)
        {
            var value = GetString(index);
            return value == null ? null : new Java.Lang.String(value);
        }

        public string GetNonResourceString(int index) => Raw(index);

        public bool GetBoolean(int index, bool defValue)
        {
            var value = Resolved(index);
            return value == null ? defValue : string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public int GetInt(int index, int defValue)
        {
            var value = Resolved(index);
            if (value == null)
            {
                return defValue;
            }
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && int.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return defValue;
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public float GetFloat(int index, float defValue)
        {
            var value = Resolved(index);
            return value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : defValue;
        }

        public Color GetColor(int index, int defValue)
        {
            var value = Resolved(index);
            return value != null && ResourceStore.TryParseColor(value, out var color) ? new Color(color) : new Color(defValue);
        }

        public ColorStateList GetColorStateList(int index)
        {
            var value = Resolved(index);
            return value != null && ResourceStore.TryParseColor(value, out var color) ? ColorStateList.ValueOf(new Color(color)) : null;
        }

        public float GetDimension(int index, float defValue)
        {
            var value = Resolved(index);
            return value != null && ResourceStore.TryParseDimension(value, _resources.DisplayMetrics, out var pixels) ? pixels : defValue;
        }

        public int GetDimensionPixelSize(int index, int defValue)
        {
            var value = Resolved(index);
            if (value != null && ResourceStore.TryParseDimension(value, _resources.DisplayMetrics, out var pixels))
            {
                var size = (int)(pixels + 0.5f);
                return size == 0 && pixels > 0 ? 1 : size;
            }
            return defValue;
        }

        public int GetDimensionPixelOffset(int index, int defValue)
        {
            var value = Resolved(index);
            return value != null && ResourceStore.TryParseDimension(value, _resources.DisplayMetrics, out var pixels) ? (int)pixels : defValue;
        }

        public int GetLayoutDimension(int index, int defValue)
        {
            var value = Resolved(index);
            if (value == "match_parent" || value == "fill_parent")
            {
                return -1;
            }
            if (value == "wrap_content")
            {
                return -2;
            }
            return GetDimensionPixelSize(index, defValue);
        }

        public int GetResourceId(int index, int defValue)
        {
            var raw = Raw(index);
            var value = raw;
            var depth = 0;
            while (value != null && value.StartsWith("?", StringComparison.Ordinal) && depth++ < 10)
            {
                ResourceStore.TryParseReference(value, out var type, out var name);
                value = _theme?.GetItem(type == "?android:attr" ? "android:" + name : name);
            }
            if (value == null)
            {
                return defValue;
            }
            var id = ResourceStore.ReferenceId(value);
            return id == 0 ? defValue : id;
        }

        public Drawable GetDrawable(int index)
        {
            var id = GetResourceId(index, 0);
            if (id != 0)
            {
                return _resources.CreateDrawable(id, _theme);
            }
            var value = Resolved(index);
            if (value != null && ResourceStore.TryParseColor(value, out var color))
            {
                return new ColorDrawable(new Color(color));
            }
            return null;
        }

        public bool GetValue(int index, TypedValue outValue)
        {
            var raw = Raw(index);
            if (raw == null)
            {
                return false;
            }
            outValue.Fill(raw, _theme, true, _resources);
            return true;
        }

        public void Recycle()
        {
        }

        private string Raw(int index) => index >= 0 && index < _raw.Length ? _raw[index] : null;

        private string Resolved(int index)
        {
            var raw = Raw(index);
            return raw == null ? null : ResourceStore.ResolveValue(raw, _theme);
        }
    }

    /// <summary>Reads files from the app's Assets folder.</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            var path = PathOf(fileName);
            if (path == null || !File.Exists(path))
            {
                throw new Java.IO.IOException(fileName);
            }
            return new MemoryStream(File.ReadAllBytes(path));
        }

        public Stream Open(string fileName, Access accessMode) => Open(fileName);

        public string[] List(string path)
        {
            var full = PathOf(path);
            if (full == null || !Directory.Exists(full))
            {
                return new string[0];
            }
            return Directory.GetFileSystemEntries(full).Select(global::System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        private static string PathOf(string name)
        {
            var root = AndroidHost.AssetsDirectory;
            if (root == null)
            {
                return null;
            }
            return string.IsNullOrEmpty(name) ? root : global::System.IO.Path.Combine(root, name.Replace('/', global::System.IO.Path.DirectorySeparatorChar));
        }
    }

    public enum Access
    {
        Unknown = 0,
        Random = 1,
        Streaming = 2,
        Buffer = 3,
    }

    /// <summary>Colours per view state; kept as given.</summary>
    public class ColorStateList : Java.Lang.Object, Android.OS.IParcelable
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states ?? new int[0][];
            Colors = colors ?? new int[0];
        }

        public int[][] States { get; }

        public int[] Colors { get; }

        /// <summary>The colour of the state set with no state (else the last one).</summary>
        public int DefaultColor
        {
            get
            {
                for (var i = 0; i < States.Length && i < Colors.Length; i++)
                {
                    if (States[i] == null || States[i].Length == 0)
                    {
                        return Colors[i];
                    }
                }
                return Colors.Length > 0 ? Colors[0] : 0;
            }
        }

        public bool IsStateful => States.Any(s => s != null && s.Length > 0);

        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (var i = 0; i < States.Length && i < Colors.Length; i++)
            {
                var required = States[i] ?? new int[0];
                if (required.All(r => r < 0 ? !(stateSet ?? new int[0]).Contains(-r) : (stateSet ?? new int[0]).Contains(r)))
                {
                    return Colors[i];
                }
            }
            return defaultColor;
        }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });

        public override string ToString() => "ColorStateList{" + string.Join(",", Colors.Select(c => "#" + c.ToString("X8"))) + "}";
    }

    public sealed class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        public int Orientation { get; set; } = 1;
        public int ScreenWidthDp { get; set; } = 411;
        public int ScreenHeightDp { get; set; } = 731;
        public int DensityDpi { get; set; } = 420;
        public int SmallestScreenWidthDp { get; set; } = 411;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1,
        Mnc = 2,
        Locale = 4,
        Touchscreen = 8,
        Keyboard = 16,
        KeyboardHidden = 32,
        Navigation = 64,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
        LayoutDirection = 8192,
        FontScale = 1073741824,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4,
        Nosensor = 5,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
        MatchDefaultOnly = 65536,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode => VersionCode;
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Answers about the installed app (version from the host).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AndroidHost.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName, VersionCode = AndroidHost.VersionCode };
        }

        public virtual PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        public virtual Permission CheckPermission(string permName, string pkgName) => Permission.Granted;

        public virtual IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        public virtual bool HasSystemFeature(string name) => true;

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException()
            {
            }

            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }
}
