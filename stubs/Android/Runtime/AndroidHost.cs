// Stand-in for the Android OS around the app: the host settings, resource ids, the main-thread queue, the permission dialog and what the screen shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Activity = Android.App.Activity;
namespace Android.Runtime
{
    public static class AndroidHost
    {
        private static readonly object _lock = new object();
        private static readonly List<QueuedWork> _queue = new List<QueuedWork>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>(StringComparer.Ordinal);
        private static readonly Dictionary<int, KeyValuePair<string, string>> _names = new Dictionary<int, KeyValuePair<string, string>>();
        private static long _sequence;
        private static int _mainThreadId;
        private static int _outstandingHttp;
        private static Location _currentLocation;
        private static readonly Dictionary<string, Permission> _permissionAnswers = new Dictionary<string, Permission>(StringComparer.Ordinal);
        private static string _packageName;
        private static string _versionName;
        private static int? _versionCode;
        public static string ResourcesDirectory { get; set; }
        public static string AssetsDirectory { get; set; }
        public static string FilesDirectory { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-files");
        public static int SdkInt { get; set; } = 28;
        public static string PackageName
        {
            // With no set value and no manifest, fixed defaults stand in, unlike a device, which
            // reads these from the installed package.
            get { return _packageName ?? ManifestAttribute("package") ?? "com.example.app"; }
            set { _packageName = value; }
        }
        public static string VersionName
        {
            get { return _versionName ?? ManifestAttribute("versionName") ?? "1.0"; }
            set { _versionName = value; }
        }
        public static int VersionCode
        {
            get { return _versionCode ?? (int.TryParse(ManifestAttribute("versionCode"), out var code) ? code : 1); }
            set { _versionCode = value; }
        }
        public static Func<Context, Intent, int, bool> ActivityStarter { get; set; }
        public static List<Intent> StartedExternalActivities { get; } = new List<Intent>();
        public static List<Dialog> ShowingDialogs { get; } = new List<Dialog>();
        public static List<string> Toasts { get; } = new List<string>();
        /// <summary>
        /// The permissions the phone's dialog refuses (full or short names, e.g. CAMERA); it grants the others.
        /// </summary>
        public static List<string> RefusedPermissions { get; } = new List<string>();
        /// <summary>
        /// The permission requests the dialog answered, as the screen prints them.
        /// </summary>
        public static List<string> PermissionRequests { get; } = new List<string>();
        public static Location CurrentLocation
        {
            get { return _currentLocation; }
            set
            {
                _currentLocation = value;
                if (value != null) { LocationManager.NotifyAll(value); }
            }
        }
        /// <summary>
        /// The phone's permission dialog: grants the permission unless it is refused, and keeps the answer.
        /// </summary>
        public static Permission AskPermission(string permission)
        {
            var answer = RefusedPermissions.Exists(r => permission == r || permission.EndsWith("." + r, StringComparison.Ordinal)) ? Permission.Denied : Permission.Granted;
            lock (_permissionAnswers) { _permissionAnswers[permission] = answer; }
            lock (PermissionRequests) { PermissionRequests.Add(permission + (answer == Permission.Granted ? " (granted)" : " (refused)")); }
            return answer;
        }
        /// <summary>
        /// Granted only once a request for it was granted.
        /// </summary>
        public static Permission CheckPermission(string permission)
        {
            // Every permission counts as denied until AskPermission grants it, unlike a device,
            // where normal permissions such as INTERNET are granted at install without any
            // request.
            lock (_permissionAnswers) { return _permissionAnswers.TryGetValue(permission, out var answer) ? answer : Permission.Denied; }
        }
        /// <summary>
        /// True once a request for it was refused: Android then asks the app to explain it.
        /// </summary>
        public static bool WasRefused(string permission)
        {
            lock (_permissionAnswers) { return _permissionAnswers.TryGetValue(permission, out var answer) && answer == Permission.Denied; }
        }
        public static int OutstandingHttpRequests => Volatile.Read(ref _outstandingHttp);
        public static bool IsMainThread
        {
            get
            {
                // The first thread to ask becomes the main thread when none is set yet, whereas on
                // Android the main thread is fixed at process start.
                EnsureMainThread();
                return Volatile.Read(ref _mainThreadId) == Environment.CurrentManagedThreadId;
            }
        }
        public static Application CreateApplication(Type applicationType)
        {
            BecomeMainThread();
            var app = (Application)CreateJavaObject(applicationType ?? typeof(Application));
            app.AttachAsCurrent();
            return app;
        }
        public static Activity CreateActivity(Type activityType, Intent intent)
        {
            var activity = (Activity)CreateJavaObject(activityType);
            var impl = new ContextImpl(Application.Context as Application);
            impl.SetOuterContext(activity);
            activity.AttachBaseContextInternal(impl);
            activity.Intent = intent ?? new Intent(Intent.ActionMain);
            var theme = ManifestActivityTheme(activityType);
            if (theme != null) { activity.ApplyThemeStyle(theme); }
            return activity;
        }
        public static void RegisterResourceClass(Type resourceClass)
        {
            for (var type = resourceClass; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                    {
                        RegisterField(nested.Name, field);
                    }
                }
            }
        }
        public static int GetResourceId(string kind, string name)
        {
            lock (_ids)
            {
                if (name != null && _ids.TryGetValue(kind, out var map))
                {
                    if (map.TryGetValue(name, out var id)) { return id; }
                    foreach (var pair in map)
                    {
                        // Names also match ignoring case, or with underscores read as dots, unlike
                        // Resources.getIdentifier, which needs the exact name.
                        if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase) || string.Equals(pair.Key.Replace('_', '.'), name, StringComparison.OrdinalIgnoreCase))
                        {
                            return pair.Value;
                        }
                    }
                }
                return 0;
            }
        }
        public static string GetResourceName(int id) => GetResourceEntry(id)?.Value;
        public static KeyValuePair<string, string>? GetResourceEntry(int id)
        {
            lock (_ids) { return _names.TryGetValue(id, out var entry) ? entry : (KeyValuePair<string, string>?)null; }
        }
        public static void Post(Action action) => PostDelayed(action, 0);
        public static void PostDelayed(Action action, long delayMillis)
        {
            if (action == null) { return; }
            lock (_lock)
            {
                var work = new QueuedWork(_clock.ElapsedMilliseconds + Math.Max(0, delayMillis), ++_sequence, action);
                var index = _queue.FindIndex(w => w.Due > work.Due);
                _queue.Insert(index < 0 ? _queue.Count : index, work);
                Monitor.PulseAll(_lock);
            }
        }
        public static void RunOnMainThread(Action action)
        {
            if (IsMainThread) { action(); }
            else { Post(action); }
        }
        /// <summary>
        /// Queued work runs only while this is called, on the calling thread, which becomes the
        /// main thread; Android's main looper runs its queue on its own without being driven.
        /// </summary>
        public static bool RunPending()
        {
            BecomeMainThread();
            var ran = false;
            while (true)
            {
                QueuedWork next;
                lock (_lock)
                {
                    if (_queue.Count == 0 || _queue[0].Due > _clock.ElapsedMilliseconds) { return ran; }
                    next = _queue[0];
                    _queue.RemoveAt(0);
                }
                ran = true;
                next.Action();
            }
        }
        public static void RunUntilIdle(TimeSpan settle)
        {
            var settleMillis = Math.Max(1L, (long)settle.TotalMilliseconds);
            var giveUp = _clock.ElapsedMilliseconds + 60000;
            while (_clock.ElapsedMilliseconds < giveUp)
            {
                if (RunPending()) { continue; }
                lock (_lock)
                {
                    var now = _clock.ElapsedMilliseconds;
                    if (_queue.Count > 0 && _queue[0].Due <= now + settleMillis)
                    {
                        Monitor.Wait(_lock, (int)Math.Max(1, _queue[0].Due - now));
                        continue;
                    }
                    if (OutstandingHttpRequests > 0)
                    {
                        Monitor.Wait(_lock, 20);
                        continue;
                    }
                    var posted = Monitor.Wait(_lock, (int)settleMillis);
                    if (posted || OutstandingHttpRequests > 0) { continue; }
                    now = _clock.ElapsedMilliseconds;
                    if (_queue.Count > 0 && _queue[0].Due <= now + settleMillis) { continue; }
                    return;
                }
            }
        }
        public static void Reset()
        {
            lock (_lock) { _queue.Clear(); }
            lock (_ids)
            {
                _ids.Clear();
                _names.Clear();
            }
            ShowingDialogs.Clear();
            Toasts.Clear();
            StartedExternalActivities.Clear();
            RefusedPermissions.Clear();
            PermissionRequests.Clear();
            lock (_permissionAnswers) { _permissionAnswers.Clear(); }
            ActivityStarter = null;
            _currentLocation = null;
            _packageName = null;
            _versionName = null;
            _versionCode = null;
            LocationManager.Reset();
            Volatile.Write(ref _mainThreadId, 0);
            Android.App.Application.ResetForHost();
        }
        internal static void HttpStarted() => Interlocked.Increment(ref _outstandingHttp);
        internal static void HttpEnded()
        {
            Interlocked.Decrement(ref _outstandingHttp);
            lock (_lock) { Monitor.PulseAll(_lock); }
        }
        internal static void BecomeMainThread()
        {
            Volatile.Write(ref _mainThreadId, Environment.CurrentManagedThreadId);
            if (!(SynchronizationContext.Current is Android.App.MainThreadSynchronizationContext))
            {
                SynchronizationContext.SetSynchronizationContext(Android.App.Application.SynchronizationContext);
            }
        }
        internal static void RegisterGeneratedId(string name, int id)
        {
            lock (_ids)
            {
                if (!_names.ContainsKey(id)) { _names[id] = new KeyValuePair<string, string>("Id", name); }
            }
        }
        private static string ManifestAttribute(string name)
        {
            var root = Manifest();
            return root?.Attribute(name)?.Value ?? root?.Attribute(System.Xml.Linq.XName.Get(name, AndroidXmlNamespace))?.Value;
        }
        private static string ManifestActivityTheme(Type activityType)
        {
            var app = Manifest()?.Element("application");
            if (app == null) { return null; }
            foreach (var element in app.Elements("activity"))
            {
                var name = element.Attribute(System.Xml.Linq.XName.Get("name", AndroidXmlNamespace))?.Value;
                // An activity matches ignoring case or by its simple class name at the end,
                // whereas Android needs the exact class name from the manifest.
                if (name != null && (string.Equals(name, activityType.FullName, StringComparison.OrdinalIgnoreCase) || name.EndsWith("." + activityType.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    var theme = element.Attribute(System.Xml.Linq.XName.Get("theme", AndroidXmlNamespace))?.Value;
                    return theme == null ? null : Android.Content.Res.ResourceStore.StripReference(theme);
                }
            }
            return null;
        }
        private static System.Xml.Linq.XElement Manifest()
        {
            try
            {
                if (ResourcesDirectory == null) { return null; }
                var manifest = ManifestPath;
                return manifest != null ? System.Xml.Linq.XDocument.Load(manifest).Root : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        internal static string ManifestPath
        {
            get
            {
                if (ResourcesDirectory == null) { return null; }
                var parent = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(ResourcesDirectory).TrimEnd(System.IO.Path.DirectorySeparatorChar));
                foreach (var candidate in new[] { System.IO.Path.Combine(parent, "AndroidManifest.xml"), System.IO.Path.Combine(parent, "Properties", "AndroidManifest.xml") })
                {
                    if (System.IO.File.Exists(candidate)) { return candidate; }
                }
                return null;
            }
        }
        private const string AndroidXmlNamespace = "http://schemas.android.com/apk/res/android";
        private static object CreateJavaObject(Type type)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var ctor = type.GetConstructor(flags, null, Type.EmptyTypes, null);
            if (ctor != null) { return ctor.Invoke(null); }
            ctor = type.GetConstructor(flags, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            // Objects made this way get a zero handle, so no Java object stands behind them as it
            // would on a device.
            if (ctor != null) { return ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }); }
            throw new MissingMethodException(type.FullName + " has no parameterless or (IntPtr, JniHandleOwnership) constructor");
        }
        private static void EnsureMainThread()
        {
            if (Volatile.Read(ref _mainThreadId) == 0) { Interlocked.CompareExchange(ref _mainThreadId, Environment.CurrentManagedThreadId, 0); }
        }
        private static void RegisterField(string kind, FieldInfo field)
        {
            var value = field.IsLiteral ? field.GetRawConstantValue() : field.GetValue(null);
            lock (_ids)
            {
                if (!(value is int id)) { return; }
                if (!_ids.TryGetValue(kind, out var map))
                {
                    map = new Dictionary<string, int>(StringComparer.Ordinal);
                    _ids[kind] = map;
                }
                map[field.Name] = id;
                if (kind != "Styleable" && !_names.ContainsKey(id)) { _names[id] = new KeyValuePair<string, string>(kind, field.Name); }
            }
        }
        private sealed class QueuedWork
        {
            public QueuedWork(long due, long sequence, Action action)
            {
                Due = due;
                Sequence = sequence;
                Action = action;
            }
            public long Due { get; }
            public long Sequence { get; }
            public Action Action { get; }
        }
    }
}
