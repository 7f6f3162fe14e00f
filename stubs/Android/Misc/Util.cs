// Stand-in for Mono.Android's Android.Util: IAttributeSet (a layout element's attributes), TypedValue, DisplayMetrics, Log.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content.Res;
using Android.Runtime;
namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        string GetAttributeValue(string namespaceURI, string name);
        int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
    }
    public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly List<(string Namespace, string Name, string Value)> _attributes = new List<(string, string, string)>();
        public XmlAttributeSet(string elementName, string fileName = null, int line = 0)
        {
            ElementName = elementName;
        }
        public string ElementName { get; }
        public void Add(string namespaceUri, string name, string value) => _attributes.Add((namespaceUri ?? string.Empty, name, value));
        public string GetAttributeValue(string namespaceURI, string name)
        {
            foreach (var attribute in _attributes)
            {
                // A name matches when both namespaces are app namespaces (res-auto or any apk/res
                // package other than android), and a second pass ignores letter case; Android's
                // AttributeSet matches namespace and name exactly.
                if (attribute.Name == name && NamespaceMatches(namespaceURI, attribute.Namespace)) { return attribute.Value; }
            }
            if (namespaceURI != null && IsAppNamespace(namespaceURI))
            {
                foreach (var attribute in _attributes)
                {
                    if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase) && IsAppNamespace(attribute.Namespace))
                    {
                        return attribute.Value;
                    }
                }
            }
            return null;
        }
        public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
        {
            var id = ResourceStore.ReferenceId(GetAttributeValue(namespaceURI, attribute));
            return id == 0 ? defaultValue : id;
        }
        private static bool IsAppNamespace(string ns) =>
            ns == ResourceStore.AutoNamespace || (ns.StartsWith("http://schemas.android.com/apk/res/", StringComparison.Ordinal) && ns != ResourceStore.AndroidNamespace);
        private static bool NamespaceMatches(string wanted, string actual)
        {
            if (wanted == null) { return actual.Length == 0; }
            if (wanted == actual) { return true; }
            return IsAppNamespace(wanted) && IsAppNamespace(actual);
        }
    }
    public enum DataType
    {
        Null = 0,
        Reference = 1,
        String = 3,
        Dimension = 5,
        IntDec = 16,
        IntBoolean = 18,
        IntColorArgb8 = 28,
    }
    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public int Data { get; set; }
        public DataType Type { get; set; }
        public Java.Lang.ICharSequence String { get; set; }
        /// <summary>
        /// Non-string values come back as plain decimal digits of Data, while Android's
        /// coerceToString formats colors as #hex, booleans as true/false and dimensions with their
        /// unit.
        /// </summary>
        public string CoerceToString() => String?.ToString() ?? (Type == DataType.Null ? null : Data.ToString(CultureInfo.InvariantCulture));
        internal void Fill(string raw, Resources.Theme theme, bool resolveRefs, Resources resources)
        {
            var value = raw;
            var depth = 0;
            while (value != null && value.StartsWith("?", StringComparison.Ordinal) && depth++ < 10)
            {
                ResourceStore.TryParseReference(value, out var type, out var name);
                value = theme?.GetItem(type == "?android:attr" ? "android:" + name : name);
            }
            ResourceId = 0;
            String = null;
            Data = 0;
            Type = DataType.Null;
            if (value == null) { return; }
            if (ResourceStore.TryParseReference(value, out _, out _))
            {
                ResourceId = ResourceStore.ReferenceId(value);
                if (!resolveRefs)
                {
                    Type = DataType.Reference;
                    Data = ResourceId;
                    return;
                }
                var resolved = ResourceStore.ResolveValue(value, theme);
                value = resolved ?? value;
                if (ResourceStore.TryParseReference(value, out _, out _))
                {
                    Type = DataType.Reference;
                    Data = ResourceId;
                    String = new Java.Lang.String(value);
                    return;
                }
            }
            if (ResourceStore.TryParseColor(value, out var color))
            {
                Type = DataType.IntColorArgb8;
                Data = color;
            }
            else if (ResourceStore.TryParseDimension(value, resources.DisplayMetrics, out var pixels) && !int.TryParse(value, out _) && !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                Type = DataType.Dimension;
                // Data holds the value already converted to whole pixels, whereas a real
                // TypedValue of this type stores the packed complex unit and value.
                Data = (int)pixels;
            }
            else if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                Type = DataType.IntDec;
                Data = number;
            }
            else if (value == "true" || value == "false")
            {
                Type = DataType.IntBoolean;
                Data = value == "true" ? 1 : 0;
            }
            else { Type = DataType.String; }
            String = new Java.Lang.String(ResourceStore.UnescapeString(value));
        }
    }
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
        public float ScaledDensity { get; set; } = 2.625f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message) { }
    }
    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
    public abstract class Property : Java.Lang.Object
    {
        protected Property(Type type, string name)
        {
            PropertyType = type;
            Name = name;
        }
        public string Name { get; }
        public Type PropertyType { get; }
        /// <summary>
        /// Setting does nothing here, unlike Android's Property, whose default set throws
        /// UnsupportedOperationException.
        /// </summary>
        public virtual void Set(Java.Lang.Object @object, Java.Lang.Object value) { }
    }
}
