// Stand-in for the phone: starts the app named in its manifest, runs its activities and the main-thread queue, and carries out the device commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Card.IO;

namespace Device
{
    /// <summary>
    /// The phone: <see cref="Start"/> reads AndroidManifest.xml beside the app's build output, creates the
    /// application and the launcher activity; <see cref="Run"/> carries out one command of the device table
    /// (tap, longtap, type, nav, menu, back, open, location, card, screen, quit) and returns the printed screen.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        private readonly string _appDirectory;
        private readonly List<RunningActivity> _stack = new List<RunningActivity>();
        private readonly List<string> _notes = new List<string>();
        private readonly List<string> _toasts = new List<string>();
        private readonly List<Intent> _external = new List<Intent>();
        private XElement _manifest;
        private Type _launcherType;
        private string _dataScheme;
        private bool _disposed;

        /// <param name="appDirectory">The folder holding AndroidManifest.xml, Resources/ and Assets/ (default: this program's folder).</param>
        public Phone(string appDirectory = null)
        {
            _appDirectory = appDirectory ?? AppContext.BaseDirectory;
        }

        /// <summary>How long the queue must stay empty (no post or HTTP call due) before a command counts as done.</summary>
        public TimeSpan Settle { get; set; } = TimeSpan.FromMilliseconds(600);

        /// <summary>The running application.</summary>
        public Application Application { get; private set; }

        /// <summary>The activity on top (null once the app has ended).</summary>
        public Activity TopActivity => _stack.Count == 0 ? null : _stack[_stack.Count - 1].Activity;

        /// <summary>The running activities, bottom first.</summary>
        public IReadOnlyList<Activity> Activities => _stack.Select(e => e.Activity).ToList();

        /// <summary>Errors thrown by the app since the start, as printed.</summary>
        public List<string> Errors { get; } = new List<string>();

        /// <summary>Starts the app: args are the device options (--sdk N, --files DIR, --settle MS). Returns the first screen.</summary>
        public string Start(string[] args)
        {
            var sdk = 28;
            var files = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalvedex-device", "files");
            for (var i = 0; i < (args?.Length ?? 0); i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--sdk":
                        sdk = int.Parse(value, CultureInfo.InvariantCulture);
                        i++;
                        break;
                    case "--files":
                        files = Path.GetFullPath(value);
                        i++;
                        break;
                    case "--settle":
                        Settle = TimeSpan.FromMilliseconds(int.Parse(value, CultureInfo.InvariantCulture));
                        i++;
                        break;
                    default:
                        throw new ArgumentException("unknown option " + args[i] + " (options: --sdk N, --files DIR, --settle MS)");
                }
            }

            AndroidHost.Reset();
            AndroidHost.ResourcesDirectory = Path.Combine(_appDirectory, "Resources");
            AndroidHost.AssetsDirectory = Path.Combine(_appDirectory, "Assets");
            Directory.CreateDirectory(files);
            AndroidHost.FilesDirectory = files;
            AndroidHost.SdkInt = sdk;
            CardIOActivity.NextScannedCard = null;
            BeginCommand();

            _manifest = XDocument.Load(Path.Combine(_appDirectory, "AndroidManifest.xml")).Root;
            var package = (string)_manifest.Attribute("package");
            AndroidHost.PackageName = package;
            AndroidHost.VersionName = (string)_manifest.Attribute(XName.Get("versionName", AndroidNs)) ?? "1.0";
            AndroidHost.VersionCode = int.TryParse((string)_manifest.Attribute(XName.Get("versionCode", AndroidNs)), out var code) ? code : 1;
            var resourceClass = FindType("AppCoreUI.DroidResources.Resource")
                ?? throw new InvalidOperationException("The app's resource class AppCoreUI.DroidResources.Resource is not loaded");
            AndroidHost.RegisterResourceClass(resourceClass);
            AndroidHost.ActivityStarter = OnStartActivity;

            var application = _manifest.Element("application");
            var applicationName = (string)application?.Attribute(XName.Get("name", AndroidNs));
            var applicationType = applicationName == null ? typeof(Application) : FindType(ClassName(applicationName, package))
                ?? throw new InvalidOperationException("The application class " + applicationName + " is not loaded");
            Guard(() =>
            {
                Application = AndroidHost.CreateApplication(applicationType);
                Application.OnCreate();
            });

            foreach (var activity in application?.Elements("activity") ?? Enumerable.Empty<XElement>())
            {
                var filters = activity.Elements("intent-filter").ToList();
                if (filters.Any(f => HasName(f, "category", Intent.CategoryLauncher)))
                {
                    _launcherType = FindType(ClassName((string)activity.Attribute(XName.Get("name", AndroidNs)), package));
                    var scheme = filters.Where(f => HasName(f, "action", Intent.ActionView))
                        .SelectMany(f => f.Elements("data")).Select(d => (string)d.Attribute(XName.Get("scheme", AndroidNs))).FirstOrDefault(s => s != null);
                    _dataScheme = ResolveString(scheme);
                }
            }
            if (_launcherType == null)
            {
                throw new InvalidOperationException("The manifest names no loaded launcher activity");
            }
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            Guard(() => Launch(_launcherType, intent, null, -1));
            return EndCommand();
        }

        /// <summary>Runs one command line and returns the screen after the queue has settled.</summary>
        public string Run(string command)
        {
            BeginCommand();
            var line = (command ?? string.Empty).Trim();
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            if (verb == "quit")
            {
                Dispose();
                return "(the phone is off)" + Environment.NewLine;
            }
            Guard(() => Execute(verb, rest));
            return EndCommand();
        }

        /// <summary>The screen as last printed: the top activity's views, menu, dialogs, toasts and what the last command started or reported.</summary>
        public string Screen()
        {
            try
            {
                return new ScreenPrinter(this).Print(_toasts, _external, _notes);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return "! error printing the screen: " + e.GetType().Name + ": " + e.Message + Environment.NewLine;
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            for (var i = _stack.Count - 1; i >= 0; i--)
            {
                var activity = _stack[i].Activity;
                Guard(() =>
                {
                    if (activity.IsResumed)
                    {
                        activity.PerformPause();
                    }
                    if (activity.IsStarted)
                    {
                        activity.PerformStop();
                    }
                    if (!activity.IsDestroyed)
                    {
                        activity.PerformDestroy();
                    }
                });
            }
            _stack.Clear();
            AndroidHost.ActivityStarter = null;
        }

        internal void Note(string text) => _notes.Add(text);

        private void Execute(string verb, string rest)
        {
            var finder = new ScreenPrinter(this);
            switch (verb)
            {
                case "tap":
                case "longtap":
                    finder.Tap(rest, verb == "longtap");
                    break;
                case "type":
                    var (target, text) = SplitTarget(rest);
                    finder.Type(target, text);
                    break;
                case "nav":
                    finder.Navigate();
                    break;
                case "menu":
                    finder.SelectMenuItem(rest);
                    break;
                case "back":
                    Back(finder);
                    break;
                case "open":
                    Open(rest);
                    break;
                case "location":
                    var parts = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    AndroidHost.CurrentLocation = new Location("gps")
                    {
                        Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                        Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture),
                        Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    };
                    break;
                case "card":
                    var card = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    CardIOActivity.NextScannedCard = card.Length == 0 ? null : new CreditCard(
                        card[0],
                        card.Length > 1 ? int.Parse(card[1], CultureInfo.InvariantCulture) : 0,
                        card.Length > 2 ? int.Parse(card[2], CultureInfo.InvariantCulture) : 0,
                        card.Length > 3 ? card[3] : null,
                        card.Length > 4 ? card[4] : null);
                    break;
                case "screen":
                case "":
                    break;
                default:
                    Note("unknown command '" + verb + "' (tap, longtap, type, nav, menu, back, open, location, card, screen, quit)");
                    break;
            }
        }

        /// <summary>The back button: a showing dialog first, then an open drawer, then the activity.</summary>
        private void Back(ScreenPrinter finder)
        {
            var dialog = AndroidHost.ShowingDialogs.LastOrDefault();
            if (dialog != null)
            {
                dialog.OnBackPressed();
                return;
            }
            var top = TopActivity;
            if (top == null)
            {
                Note("back: no activity is running");
                return;
            }
            foreach (var drawer in ScreenPrinter.VisibleViews(top.Window.DecorView).OfType<DrawerLayout>())
            {
                var open = drawer.Children.FirstOrDefault(c => drawer.IsDrawerView(c) && drawer.IsDrawerOpen(c));
                if (open != null)
                {
                    drawer.CloseDrawer(open);
                    return;
                }
            }
            top.OnBackPressed();
        }

        /// <summary>Delivers a VIEW intent with the URI: to the running launcher activity (single task) or a new one.</summary>
        private void Open(string uri)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
            intent.AddCategory(Intent.CategoryBrowsable);
            DeliverToLauncher(intent);
        }

        private void DeliverToLauncher(Intent intent)
        {
            var index = _stack.FindIndex(e => e.Activity.GetType() == _launcherType);
            if (index < 0)
            {
                Launch(_launcherType, intent, null, -1);
                return;
            }
            while (_stack.Count > index + 1)
            {
                var above = _stack[_stack.Count - 1];
                above.Activity.Finish();
                Finish(above);
            }
            var activity = _stack[index].Activity;
            if (activity.IsResumed)
            {
                activity.PerformPause();
            }
            activity.PerformNewIntent(intent);
            if (!activity.IsStarted)
            {
                activity.PerformRestart();
            }
            activity.PerformResume();
        }

        /// <summary>ActivityStarter hook: the app's own activities (and the card scanner) run here; others are left to be printed.</summary>
        private bool OnStartActivity(Context context, Intent intent, int requestCode)
        {
            var component = intent.Component;
            var type = component?.Type ?? (component?.ClassName == null ? null : FindType(component.ClassName));
            var deepLink = type == null && intent.Action == Intent.ActionView && _dataScheme != null
                && string.Equals(intent.Data?.Scheme, _dataScheme, StringComparison.OrdinalIgnoreCase);
            if (deepLink)
            {
                AndroidHost.Post(() => Guard(() => DeliverToLauncher(intent)));
                return true;
            }
            if (type == null || !typeof(Activity).IsAssignableFrom(type) || type.IsAbstract)
            {
                return false;
            }
            var caller = context as Activity ?? TopActivity;
            AndroidHost.Post(() => Guard(() => Launch(type, intent, caller, requestCode)));
            return true;
        }

        private void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var previous = TopActivity;
            if (previous != null && previous.IsResumed)
            {
                previous.PerformPause();
            }
            var activity = AndroidHost.CreateActivity(type, intent);
            var entry = new RunningActivity(activity, caller, requestCode);
            _stack.Add(entry);
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
            }
            if (!activity.IsFinishing)
            {
                activity.PerformResume();
            }
            if (activity.IsFinishing)
            {
                Finish(entry);
            }
            else if (previous != null && previous.IsStarted)
            {
                previous.PerformStop();
            }
        }

        /// <summary>Ends a finishing activity: its result goes to the caller, the one below resumes, then it is destroyed.</summary>
        private void Finish(RunningActivity entry)
        {
            var index = _stack.IndexOf(entry);
            if (index < 0)
            {
                return;
            }
            var activity = entry.Activity;
            var wasTop = index == _stack.Count - 1;
            if (activity.IsResumed)
            {
                Guard(activity.PerformPause);
            }
            _stack.RemoveAt(index);
            if (entry.RequestCode >= 0 && entry.Caller != null && _stack.Any(e => e.Activity == entry.Caller))
            {
                Guard(() => entry.Caller.DispatchActivityResult(entry.RequestCode, activity.ResultCode, activity.ResultData));
            }
            var next = TopActivity;
            if (wasTop && next != null)
            {
                Guard(() =>
                {
                    if (!next.IsStarted)
                    {
                        next.PerformRestart();
                    }
                    if (!next.IsResumed)
                    {
                        next.PerformResume();
                    }
                });
            }
            if (activity.IsStarted)
            {
                Guard(activity.PerformStop);
            }
            if (!activity.IsDestroyed)
            {
                Guard(activity.PerformDestroy);
            }
        }

        private void BeginCommand()
        {
            _notes.Clear();
            _toasts.Clear();
            _external.Clear();
            Guard(() => AndroidHost.RunPending());
        }

        /// <summary>Runs the queue until idle, ending finished activities, and gathers toasts and outside activities.</summary>
        private string EndCommand()
        {
            for (var round = 0; round < 100; round++)
            {
                if (!Guard(() => AndroidHost.RunUntilIdle(Settle)))
                {
                    continue;
                }
                var finishing = _stack.LastOrDefault(e => e.Activity.IsFinishing);
                if (finishing == null)
                {
                    break;
                }
                Finish(finishing);
            }
            lock (AndroidHost.Toasts)
            {
                _toasts.AddRange(AndroidHost.Toasts);
                AndroidHost.Toasts.Clear();
            }
            lock (AndroidHost.StartedExternalActivities)
            {
                _external.AddRange(AndroidHost.StartedExternalActivities);
                AndroidHost.StartedExternalActivities.Clear();
            }
            return Screen();
        }

        /// <summary>Runs the action; an exception is printed with the screen (and in full to stderr). True when it ran through.</summary>
        private bool Guard(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                var text = "error: " + inner.GetType().Name + ": " + inner.Message;
                Errors.Add(text);
                _notes.Add(text);
                Console.Error.WriteLine(inner);
                return false;
            }
        }

        private static (string Target, string Text) SplitTarget(string rest)
        {
            if (rest.StartsWith("\"", StringComparison.Ordinal))
            {
                var end = rest.IndexOf('"', 1);
                if (end > 0)
                {
                    return (rest.Substring(1, end - 1), rest.Substring(end + 1).TrimStart());
                }
            }
            var space = rest.IndexOf(' ');
            return space < 0 ? (rest, string.Empty) : (rest.Substring(0, space), rest.Substring(space + 1));
        }

        private static bool HasName(XElement filter, string element, string name) =>
            filter.Elements(element).Any(e => (string)e.Attribute(XName.Get("name", AndroidNs)) == name);

        private static string ClassName(string name, string package) => name.StartsWith(".", StringComparison.Ordinal) ? package + name : name;

        private string ResolveString(string value)
        {
            if (value == null || !value.StartsWith("@string/", StringComparison.Ordinal))
            {
                return value;
            }
            var id = AndroidHost.GetResourceId("String", value.Substring("@string/".Length));
            return id == 0 ? null : Android.App.Application.Context.Resources.GetString(id);
        }

        /// <summary>A loaded type by full name (the app's assemblies are loaded first).</summary>
        internal static Type FindType(string fullName)
        {
            foreach (var name in new[] { "DalveDex.Droid", "AppCore", "Android.Support", "MvvmCross.Droid" })
            {
                try
                {
                    Assembly.Load(name);
                }
                catch (Exception)
                {
                    // not part of this build
                }
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private sealed class RunningActivity
        {
            public RunningActivity(Activity activity, Activity caller, int requestCode)
            {
                Activity = activity;
                Caller = caller;
                RequestCode = requestCode;
            }

            public Activity Activity { get; }
            public Activity Caller { get; }
            public int RequestCode { get; }
        }
    }
}
