// Stand-in for Mono.Android's android.view.LayoutInflater: reads the app's layout XML at run time and creates the named view classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner)
            : base(message)
        {
            InnerCause = inner;
        }
        public Exception InnerCause { get; }
        public override string ToString() => base.ToString() + (InnerCause != null ? Environment.NewLine + "---> " + InnerCause : string.Empty);
    }
    public abstract class LayoutInflater : Java.Lang.Object
    {
        private static readonly object _typeLock = new object();
        private static Dictionary<string, Type> _viewTypes;
        private static int _assemblyCount;
        private static readonly string[] ShortPrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit.", "Android.App." };
        private IFactory2 _privateFactory;
        protected LayoutInflater(Context context) => Context = context;
        protected LayoutInflater(LayoutInflater original, Context newContext)
        {
            Context = newContext;
            _privateFactory = original._privateFactory;
            Filter = original.Filter;
        }
        protected LayoutInflater(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context Context { get; }
        public IFilter Filter { get; set; }
        public void SetPrivateFactory(IFactory2 factory) => _privateFactory = factory;
        public static LayoutInflater From(Context context)
        {
            // Android throws AssertionError here, not IllegalStateException, when no inflater is
            // registered.
            var inflater = context?.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            if (inflater == null) { throw new Java.Lang.IllegalStateException("LayoutInflater not found."); }
            return inflater;
        }
        public abstract LayoutInflater CloneInContext(Context newContext);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var file = ResourceStore.FindFile(resource, "layout");
            if (file == null)
            {
                var name = AndroidHost.GetResourceName(resource);
                throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + (name != null ? " (layout " + name + ": no file in " + Path.Combine(AndroidHost.ResourcesDirectory ?? "?", "layout") + ")" : " (unknown layout id)"));
            }
            return InflateFile(file, root, attachToRoot);
        }
        public View InflateFile(string file, ViewGroup root, bool attachToRoot)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(file, LoadOptions.SetLineInfo);
            }
            catch (XmlException e)
            {
                throw new InflateException("Binary XML file " + Path.GetFileName(file) + ": " + e.Message, e);
            }
            var element = doc.Root;
            var fileName = Path.GetFileName(file);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(element, root, fileName, root.Context ?? Context);
                return root;
            }
            var attrs = AttributesOf(element, fileName);
            var temp = CreateViewFromTag(root, element.Name.LocalName, Context, attrs, fileName, element);
            ViewGroup.LayoutParams lp = null;
            if (root != null)
            {
                lp = root.GenerateLayoutParams(attrs);
                if (!attachToRoot) { temp.SetLayoutParamsSilently(lp); }
            }
            if (temp is ViewGroup group) { InflateChildren(element, group, fileName, temp.Context ?? Context); }
            temp.PerformFinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(temp, lp);
                return root;
            }
            return temp;
        }
        private void InflateChildren(XElement parentElement, ViewGroup parent, string fileName, Context context)
        {
            View focusRequest = null;
            foreach (var element in parentElement.Elements())
            {
                var name = element.Name.LocalName;
                switch (name)
                {
                    case "requestFocus":
                        focusRequest = parent;
                        continue;
                    case "tag":
                        var key = ResourceStore.ReferenceId(element.Attribute(XName.Get("id", ResourceStore.AndroidNamespace))?.Value);
                        var value = element.Attribute(XName.Get("value", ResourceStore.AndroidNamespace))?.Value;
                        if (key != 0) { parent.SetTag(key, value == null ? null : new Java.Lang.String(ResourceStore.ResolveValue(value, null))); }
                        continue;
                    case "include":
                        InflateInclude(element, parent, fileName);
                        continue;
                    case "merge":
                        throw new InflateException("<merge /> must be the root element");
                }
                var attrs = AttributesOf(element, fileName);
                var view = CreateViewFromTag(parent, name, context, attrs, fileName, element);
                var lp = parent.GenerateLayoutParams(attrs);
                if (view is ViewGroup group) { InflateChildren(element, group, fileName, view.Context ?? context); }
                view.PerformFinishInflate();
                parent.AddView(view, lp);
            }
            focusRequest?.RequestFocus();
        }
        private void InflateInclude(XElement element, ViewGroup parent, string fileName)
        {
            var layout = element.Attribute("layout")?.Value;
            if (layout == null)
            {
                throw new InflateException("Binary XML file " + fileName + ": You must specify a layout in the include tag: <include layout=\"@layout/layoutID\" />");
            }
            string file = null;
            if (ResourceStore.TryParseReference(layout, out var type, out var name))
            {
                if (type == "?attr") { name = ResourceStore.StripReference(parent.Context?.Theme?.GetItem(name)); }
                file = ResourceStore.FindFile("layout", name);
            }
            if (file == null)
            {
                throw new InflateException("Binary XML file " + fileName + ": You must specify a valid layout reference. The layout ID " + layout + " is not valid.");
            }
            var doc = XDocument.Load(file, LoadOptions.SetLineInfo);
            var root = doc.Root;
            var includedName = Path.GetFileName(file);
            if (root.Name.LocalName == "merge")
            {
                InflateChildren(root, parent, includedName, parent.Context ?? Context);
                return;
            }
            var childAttrs = AttributesOf(root, includedName);
            var view = CreateViewFromTag(parent, root.Name.LocalName, parent.Context ?? Context, childAttrs, includedName, root);
            var includeAttrs = AttributesOf(element, fileName);
            ViewGroup.LayoutParams lp;
            // Android tries the include tag's attributes first and falls back to the child's only
            // if GenerateLayoutParams throws; here the include's attributes are used only when
            // both layout_width and layout_height are present, so a ViewGroup that accepts a
            // missing size behaves differently.
            if (element.Attribute(XName.Get("layout_width", ResourceStore.AndroidNamespace)) != null && element.Attribute(XName.Get("layout_height", ResourceStore.AndroidNamespace)) != null)
            {
                lp = parent.GenerateLayoutParams(includeAttrs);
            }
            else { lp = parent.GenerateLayoutParams(childAttrs); }
            if (view is ViewGroup group) { InflateChildren(root, group, includedName, view.Context ?? Context); }
            var id = element.Attribute(XName.Get("id", ResourceStore.AndroidNamespace))?.Value;
            if (id != null) { view.Id = ResolveIdReference(id); }
            var visibility = element.Attribute(XName.Get("visibility", ResourceStore.AndroidNamespace))?.Value;
            if (visibility != null)
            {
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            view.PerformFinishInflate();
            parent.AddView(view, lp);
        }
        private View CreateViewFromTag(View parent, string name, Context context, XmlAttributeSet attrs, string fileName, XElement element)
        {
            if (name == "view")
            {
                name = element.Attribute("class")?.Value ?? throw new InflateException("Binary XML file " + fileName + ": <view> without class attribute");
            }
            try
            {
                View view = null;
                // Only the private factory is consulted; Android asks a Factory2 or Factory set
                // with SetFactory2 or SetFactory before the private factory.
                if (_privateFactory != null) { view = _privateFactory.OnCreateView(parent, name, context, attrs); }
                if (view == null) { view = OnCreateView(parent, name, attrs); }
                if (view == null)
                {
                    throw new InflateException("Binary XML file " + fileName + " line #" + LineOf(element) + ": Error inflating class " + name + " (no view created)");
                }
                return view;
            }
            catch (InflateException)
            {
                throw;
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : e;
                throw new InflateException("Binary XML file " + fileName + " line #" + LineOf(element) + ": Error inflating class " + name + ": " + inner.GetType().Name + ": " + inner.Message, inner);
            }
        }
        protected virtual View OnCreateView(View parent, string name, IAttributeSet attrs) => OnCreateView(name, attrs);
        protected virtual View OnCreateView(string name, IAttributeSet attrs)
        {
            // Short tag names go straight to Instantiate, so Filter is checked only for dotted
            // names; on Android every tag passes through CreateView and its filter.
            if (name.IndexOf('.') >= 0) { return CreateView(name, null, attrs); }
            foreach (var prefix in ShortPrefixes)
            {
                var type = FindViewType(prefix + name);
                if (type != null) { return Instantiate(type, Context, attrs); }
            }
            throw new Java.Lang.ClassNotFoundException("Didn't find class \"android.widget." + name + "\"");
        }
        public View CreateView(string name, string prefix, IAttributeSet attrs)
        {
            var full = (prefix ?? string.Empty) + name;
            var type = FindViewType(full);
            if (type == null) { throw new Java.Lang.ClassNotFoundException("Didn't find class \"" + full + "\""); }
            if (Filter != null && !Filter.OnLoadClass(Java.Lang.Class.FromType(type)))
            {
                throw new InflateException("Class not allowed to be inflated " + full);
            }
            return Instantiate(type, Context, attrs);
        }
        public static Type FindViewType(string name)
        {
            // Names are matched case-insensitively against .NET view types, with '$' and '+' read
            // as '.', whereas Android loads the exact Java class name through its class loader.
            var key = name.Replace('$', '.').Replace('+', '.').ToLowerInvariant();
            lock (_typeLock)
            {
                if (_viewTypes == null || _assemblyCount != AppDomain.CurrentDomain.GetAssemblies().Length) { ScanTypes(); }
                if (_viewTypes.TryGetValue(key, out var type)) { return type; }
                LoadReferencedAssemblies();
                ScanTypes();
                if (_viewTypes.TryGetValue(key, out type)) { return type; }
                return FindRenamed(key);
            }
        }
        private static Type FindRenamed(string key)
        {
            var renames = new[]
            {
                new[] { "com.google.android.gms.", "android.gms." },
                new[] { "android.support.constraint.", "android.support.constraints." },
                new[] { "androidx.constraintlayout.widget.", "android.support.constraints." },
                new[] { "android.support.v7.internal.widget.", "android.support.v7.widget." },
            };
            foreach (var rename in renames)
            {
                if (key.StartsWith(rename[0], StringComparison.Ordinal) && _viewTypes.TryGetValue(rename[1] + key.Substring(rename[0].Length), out var renamed))
                {
                    return renamed;
                }
            }
            // Android has no such fallback and fails with ClassNotFoundException; here a name with
            // no exact or renamed match takes the one view type ending in the same simple name,
            // leading dot kept, so "com.example.fancybutton" matches "x.ui.fancybutton" but not
            // "x.myfancybutton", and two candidates give null.
            var dot = key.LastIndexOf('.');
            if (dot < 0) { return null; }
            var simple = key.Substring(dot);
            var candidates = _viewTypes.Where(p => p.Key.EndsWith(simple, StringComparison.Ordinal)).Select(p => p.Value).Distinct().ToList();
            return candidates.Count == 1 ? candidates[0] : null;
        }
        internal static View Instantiate(Type type, Context context, IAttributeSet attrs)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            // Android uses only the public (Context, AttributeSet) constructor; this stub also
            // accepts non-public ones and falls back to a (Context) constructor, dropping the
            // attributes.
            var ctor = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            if (ctor != null) { return (View)ctor.Invoke(new object[] { context, attrs }); }
            ctor = type.GetConstructor(flags, null, new[] { typeof(Context) }, null);
            if (ctor != null) { return (View)ctor.Invoke(new object[] { context }); }
            throw new Java.Lang.NoSuchMethodException(type.FullName + " has no (Context, IAttributeSet) constructor");
        }
        private static void ScanTypes()
        {
            var types = new Dictionary<string, Type>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                if (assembly.IsDynamic) { continue; }
                foreach (var t in LoadableTypes(assembly))
                {
                    if (t.IsClass && !t.IsAbstract && typeof(View).IsAssignableFrom(t) && t.FullName != null)
                    {
                        var key = t.FullName.Replace('+', '.').ToLowerInvariant();
                        if (!types.ContainsKey(key) || t.Assembly == typeof(View).Assembly) { types[key] = t; }
                    }
                }
            }
            _viewTypes = types;
            _assemblyCount = assemblies.Length;
        }
        /// <summary>
        /// The assembly's types, less those that fail to load.
        /// </summary>
        internal static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
        private static void LoadReferencedAssemblies()
        {
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().ToList())
            {
                if (assembly.IsDynamic) { continue; }
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (loaded.Add(reference.Name))
                    {
                        try
                        {
                            Assembly.Load(reference);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        private static int LineOf(XElement element) => element is IXmlLineInfo info && info.HasLineInfo() ? info.LineNumber : 0;
        internal static XmlAttributeSet AttributesOf(XElement element, string fileName)
        {
            var attrs = new XmlAttributeSet(element.Name.LocalName, fileName, LineOf(element));
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration) { continue; }
                attrs.Add(attribute.Name.NamespaceName, attribute.Name.LocalName, attribute.Value);
            }
            return attrs;
        }
        public static int ResolveIdReference(string value)
        {
            if (string.IsNullOrEmpty(value)) { return View.NoId; }
            var id = ResourceStore.ReferenceId(value);
            if (id != 0) { return id; }
            if (int.TryParse(value, out var literal)) { return literal; }
            return GeneratedIds.For(ResourceStore.StripReference(value));
        }
        internal static Drawable DrawableFromAttribute(Context context, string raw)
        {
            var resources = context?.Resources ?? Resources.System;
            Resources.Theme theme = null;
            try
            {
                theme = context?.Theme;
            }
            catch (Exception)
            {
            }
            var value = raw;
            var depth = 0;
            while (value != null && value.StartsWith("?", StringComparison.Ordinal) && depth++ < 10)
            {
                ResourceStore.TryParseReference(value, out var type, out var name);
                value = theme?.GetItem(type == "?android:attr" ? "android:" + name : name);
            }
            if (value == null || value == "@null") { return null; }
            var id = ResourceStore.ReferenceId(value);
            if (id != 0)
            {
                try
                {
                    return resources.CreateDrawable(id, theme);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            var resolved = ResourceStore.ResolveValue(value, theme);
            if (resolved != null && ResourceStore.TryParseColor(resolved, out var color)) { return new ColorDrawable(new Color(color)); }
            if (ResourceStore.TryParseReference(value, out _, out var drawableName))
            {
                // A drawable reference that is neither a known id nor a colour yields a blank 48
                // by 48 bitmap carrying the resource name, rather than the image itself.
                return new BitmapDrawable(resources, Bitmap.CreateBitmap(48, 48, Bitmap.Config.Argb8888)) { ResourceName = drawableName };
            }
            return null;
        }
        public interface IFactory : IJavaObject
        {
        }
        public interface IFactory2 : IFactory
        {
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }
        public interface IFilter : IJavaObject
        {
            bool OnLoadClass(Java.Lang.Class clazz);
        }
    }
    internal static class GeneratedIds
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        /// <summary>
        /// Ids for names the resources do not define are handed out at run time from this counter
        /// in order of first request, so a name's number depends on call order; Android fixes ids
        /// at build time.
        /// </summary>
        private static int _next = 0x7f7f0000;
        public static int For(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out var id))
                {
                    id = _next++;
                    _ids[name] = id;
                }
                AndroidHost.RegisterGeneratedId(name, id);
                return id;
            }
        }
    }
    internal sealed class PhoneLayoutInflater : LayoutInflater
    {
        public PhoneLayoutInflater(Context context) : base(context) { }
        private PhoneLayoutInflater(LayoutInflater original, Context newContext) : base(original, newContext) { }
        public override LayoutInflater CloneInContext(Context newContext) => new PhoneLayoutInflater(this, newContext);
    }
}
