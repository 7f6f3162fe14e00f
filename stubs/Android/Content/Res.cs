// Stand-in for Mono.Android's Android.Content.Res: Resources, Theme, TypedArray, AssetManager, ColorStateList, Configuration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        private static Resources _system;
        public Resources() { }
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
        public Color GetColor(int id) => new Color(GetColorInt(id));
        public float GetDimension(int id) => DimensionOf(id);
        public Drawable GetDrawable(int id) => CreateDrawable(id, null);
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name == null) { return 0; }
            var type = defType;
            var colon = name.IndexOf(':');
            if (colon >= 0) { name = name.Substring(colon + 1); }
            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                type = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            if (type == null) { return 0; }
            var kind = ResourceStore.KindOf(type);
            // defPackage is ignored and only names known to the host resolve. Android also
            // searches the named package.
            var id = AndroidHost.GetResourceId(kind, name);
            return id;
        }
        internal static string NameOf(int id, string kind)
        {
            var entry = AndroidHost.GetResourceEntry(id);
            if (entry == null) { return null; }
            return entry.Value.Value;
        }
        internal int GetColorInt(int id)
        {
            var entry = AndroidHost.GetResourceEntry(id);
            string value = null;
            if (entry != null) { value = ResourceStore.ResolveValue("@" + ResourceStore.TypeOf(entry.Value.Key) + "/" + entry.Value.Value, null); }
            else
            {
                var framework = Android.Resource.GetFrameworkName(id);
                if (framework != null) { value = ResourceStore.FrameworkValue(framework.Value.Key, framework.Value.Value); }
            }
            if (value != null && ResourceStore.TryParseColor(value, out var color)) { return color; }
            throw new NotFoundException("Color resource ID #0x" + id.ToString("x") + (entry != null ? " (" + entry.Value.Value + ")" : string.Empty));
        }
        internal float DimensionOf(int id)
        {
            var entry = AndroidHost.GetResourceEntry(id);
            var value = entry == null ? null : ResourceStore.ResolveValue("@dimen/" + entry.Value.Value, null);
            if (value != null && ResourceStore.TryParseDimension(value, DisplayMetrics, out var pixels)) { return pixels; }
            throw new NotFoundException("Dimension resource ID #0x" + id.ToString("x") + (entry != null ? " (" + entry.Value.Value + ")" : string.Empty));
        }
        internal Drawable CreateDrawable(int id, Theme theme)
        {
            if (id == 0) { throw new NotFoundException("Resource ID #0x0"); }
            var entry = AndroidHost.GetResourceEntry(id);
            var name = entry?.Value ?? Android.Resource.GetFrameworkName(id)?.Value;
            if (entry != null && entry.Value.Key == "Color") { return new ColorDrawable(new Color(GetColorInt(id))) { ResourceName = name }; }
            var colorValue = entry == null ? null : ResourceStore.ResolveValue("@drawable/" + entry.Value.Value, theme);
            if (colorValue != null && ResourceStore.TryParseColor(colorValue, out var color))
            {
                return new ColorDrawable(new Color(color)) { ResourceName = name };
            }
            // Image drawables are not decoded: any drawable that is not a color becomes a blank 48
            // by 48 bitmap, unlike Android, which loads the actual image.
            return new BitmapDrawable(this, Bitmap.CreateBitmap(48, 48, Bitmap.Config.Argb8888)) { ResourceName = name };
        }
        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
        public sealed class Theme : Java.Lang.Object
        {
            private readonly List<string> _styles = new List<string>();
            internal Theme(Resources resources) => Resources = resources;
            public Resources Resources { get; }
            /// <summary>
            /// The force argument is ignored: the style always moves to the front and wins over
            /// earlier ones. Android with force false keeps the values the theme already has.
            /// </summary>
            public void ApplyStyle(int resId, bool force)
            {
                var name = AndroidHost.GetResourceName(resId);
                if (name != null) { ApplyStyle(name); }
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
            internal string GetItem(string attrName)
            {
                foreach (var style in _styles)
                {
                    var value = ResourceStore.GetStyleItem(style, attrName);
                    if (value == null && !attrName.StartsWith("android:", StringComparison.Ordinal))
                    {
                        value = ResourceStore.GetStyleItem(style, "android:" + attrName);
                    }
                    if (value != null) { return value; }
                }
                return null;
            }
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                var attrName = AttributeName(resid);
                if (attrName == null) { return false; }
                var raw = GetItem(attrName);
                if (raw == null) { return false; }
                outValue.Fill(raw, this, resolveRefs, Resources);
                return true;
            }
            public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => new TypedArray(Resources, this, attrs, null, AndroidHost.GetResourceName(resid));
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                string defStyle = null;
                if (defStyleAttr != 0)
                {
                    var attrName = AttributeName(defStyleAttr);
                    var raw = attrName == null ? null : GetItem(attrName);
                    if (raw != null) { defStyle = ResourceStore.StripReference(raw); }
                }
                if (defStyle == null && defStyleRes != 0) { defStyle = AndroidHost.GetResourceName(defStyleRes); }
                return new TypedArray(Resources, this, attrs, set, defStyle);
            }
            internal static string AttributeName(int attrId)
            {
                var entry = AndroidHost.GetResourceEntry(attrId);
                if (entry != null && entry.Value.Key == "Attribute") { return entry.Value.Value; }
                var framework = Android.Resource.GetFrameworkName(attrId);
                if (framework != null && framework.Value.Key == "attr") { return "android:" + framework.Value.Value; }
                return entry?.Value;
            }
        }
    }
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
                if (name == null) { continue; }
                string value = null;
                if (set != null)
                {
                    value = name.StartsWith("android:", StringComparison.Ordinal)
                        ? set.GetAttributeValue(ResourceStore.AndroidNamespace, name.Substring(8))
                        : set.GetAttributeValue(ResourceStore.AutoNamespace, name);
                }
                if (value == null && elementStyle != null) { value = ResourceStore.GetStyleItem(elementStyle, name); }
                if (value == null && defStyle != null) { value = ResourceStore.GetStyleItem(defStyle, name); }
                if (value == null) { value = theme?.GetItem(name); }
                _raw[i] = value;
            }
        }
        public string GetString(int index)
        {
            var value = Resolved(index);
            return value == null ? null : ResourceStore.UnescapeString(value);
        }
        public bool GetBoolean(int index, bool defValue)
        {
            var value = Resolved(index);
            return value == null ? defValue : string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
        public Color GetColor(int index, int defValue)
        {
            var value = Resolved(index);
            return value != null && ResourceStore.TryParseColor(value, out var color) ? new Color(color) : new Color(defValue);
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
            if (value == null) { return defValue; }
            var id = ResourceStore.ReferenceId(value);
            return id == 0 ? defValue : id;
        }
        public Drawable GetDrawable(int index)
        {
            var id = GetResourceId(index, 0);
            if (id != 0) { return _resources.CreateDrawable(id, _theme); }
            var value = Resolved(index);
            if (value != null && ResourceStore.TryParseColor(value, out var color)) { return new ColorDrawable(new Color(color)); }
            return null;
        }
        /// <summary>
        /// Recycle does nothing here. Android returns the array to a pool and throws if it is
        /// recycled twice.
        /// </summary>
        public void Recycle() { }
        private string Raw(int index) => index >= 0 && index < _raw.Length ? _raw[index] : null;
        private string Resolved(int index)
        {
            var raw = Raw(index);
            return raw == null ? null : ResourceStore.ResolveValue(raw, _theme);
        }
    }
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            var path = PathOf(fileName);
            // A missing asset throws a plain IOException here, while Android throws
            // FileNotFoundException. The whole file is also read into memory rather than streamed.
            if (path == null || !File.Exists(path)) { throw new Java.IO.IOException(fileName); }
            return new MemoryStream(File.ReadAllBytes(path));
        }
        private static string PathOf(string name)
        {
            var root = AndroidHost.AssetsDirectory;
            if (root == null) { return null; }
            return string.IsNullOrEmpty(name) ? root : global::System.IO.Path.Combine(root, name.Replace('/', global::System.IO.Path.DirectorySeparatorChar));
        }
    }
    public class ColorStateList : Java.Lang.Object, Android.OS.IParcelable
    {
        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states ?? new int[0][];
            Colors = colors ?? new int[0];
        }
        public int[][] States { get; }
        public int[] Colors { get; }
        public int DefaultColor
        {
            get
            {
                for (var i = 0; i < States.Length && i < Colors.Length; i++)
                {
                    if (States[i] == null || States[i].Length == 0) { return Colors[i]; }
                }
                return Colors.Length > 0 ? Colors[0] : 0;
            }
        }
        public override string ToString() => "ColorStateList{" + string.Join(",", Colors.Select(c => "#" + c.ToString("X8"))) + "}";
    }
    public sealed class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
        public int Orientation { get; set; } = 1;
    }
}
