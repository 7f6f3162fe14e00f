// Stand-in for the phone: starts the app named in its manifest, runs its activities and the main-thread queue, and carries out the device commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Runtime;
using Android.Support.V4.Widget;
using Card.IO;
namespace Device
{
    /// <summary>
    /// The phone. Start(args) starts the app and returns the first screen; Run(command) carries out one command of the device table and returns the screen.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly string _appDirectory;
        private readonly List<(Activity Activity, Activity Caller, int RequestCode)> _stack = new();
        private readonly List<string> _notes = new();
        private readonly List<string> _toasts = new();
        private readonly List<string> _asked = new();
        private readonly List<Intent> _external = new();
        private Type _launcherType;
        private string _dataScheme;
        private bool _disposed;

        /// <param name="appDirectory">The folder with AndroidManifest.xml, Resources/ and Assets/ (default: this program's).</param>
        public Phone(string appDirectory = null) => _appDirectory = appDirectory ?? AppContext.BaseDirectory;

        /// <summary>
        /// How long the queue must stay empty (no post or HTTP call due) before a command counts as done.
        /// </summary>
        public TimeSpan Settle { get; set; } = TimeSpan.FromMilliseconds(600);
        public Application Application { get; private set; }
        public Activity TopActivity => _stack.Count == 0 ? null : _stack[^1].Activity;
        /// <summary>
        /// Errors the app threw since the start.
        /// </summary>
        public List<string> Errors { get; } = new();

        /// <summary>
        /// Options: --sdk N (API level, default 28), --files DIR (the app's files folder; default ~/.dalvedex-device/files), --settle MS, --deny PERMISSION[,PERMISSION] (refused when asked).
        /// </summary>
        public string Start(string[] args)
        {
            var sdk = 28;
            var files = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalvedex-device", "files");
            var refused = new string[0];
            for (var i = 0; i + 1 < (args?.Length ?? 0); i += 2)
            {
                switch (args[i])
                {
                    case "--sdk": sdk = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                    case "--files": files = Path.GetFullPath(args[i + 1]); break;
                    case "--settle": Settle = TimeSpan.FromMilliseconds(int.Parse(args[i + 1], CultureInfo.InvariantCulture)); break;
                    case "--deny": refused = args[i + 1].Split(',', StringSplitOptions.RemoveEmptyEntries); break;
                    default: throw new ArgumentException("unknown option " + args[i] + " (options: --sdk N, --files DIR, --settle MS, --deny PERMISSION[,PERMISSION])");
                }
            }
            AndroidHost.Reset();
            AndroidHost.ResourcesDirectory = Path.Combine(_appDirectory, "Resources");
            AndroidHost.AssetsDirectory = Path.Combine(_appDirectory, "Assets");
            Directory.CreateDirectory(files);
            AndroidHost.FilesDirectory = files;
            AndroidHost.SdkInt = sdk;
            AndroidHost.RefusedPermissions.AddRange(refused);
            CardIOActivity.NextScannedCard = null;
            BeginCommand();
            var manifest = XDocument.Load(Path.Combine(_appDirectory, "AndroidManifest.xml")).Root;
            var package = (string)manifest.Attribute("package");
            AndroidHost.RegisterResourceClass(FindType("AppCoreUI.DroidResources.Resource") ?? throw new InvalidOperationException("The app's resource class is not loaded"));
            AndroidHost.ActivityStarter = OnStartActivity;
            var application = manifest.Element("application");
            var applicationName = AndroidName(application);
            var applicationType = applicationName == null ? typeof(Application) : FindType(ClassName(applicationName, package)) ?? throw new InvalidOperationException(applicationName + " is not loaded");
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
                    _launcherType = FindType(ClassName(AndroidName(activity), package));
                    var scheme = filters.Where(f => HasName(f, "action", Intent.ActionView)).SelectMany(f => f.Elements("data"))
                        .Select(d => (string)d.Attribute(XName.Get("scheme", AndroidNs))).FirstOrDefault(s => s != null);
                    _dataScheme = ResolveString(scheme);
                }
            }
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            Guard(() => Launch(_launcherType ?? throw new InvalidOperationException("The manifest names no loaded launcher activity"), intent, null, -1));
            return EndCommand();
        }

        /// <summary>
        /// Runs one command line and returns the screen after the queue has settled.
        /// </summary>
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

        /// <summary>
        /// The screen: the top activity's views, menu, dialogs, toasts and what the last command started or reported.
        /// </summary>
        public string Screen()
        {
            try
            {
                return new ScreenPrinter(this).Print(_asked, _toasts, _external, _notes);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return "! error printing the screen: " + e.GetType().Name + ": " + e.Message + Environment.NewLine;
            }
        }

        public void Dispose()
        {
            if (_disposed) { return; }
            _disposed = true;
            for (var i = _stack.Count - 1; i >= 0; i--)
            {
                var activity = _stack[i].Activity;
                Guard(() =>
                {
                    if (activity.IsResumed) { activity.PerformPause(); }
                    if (activity.IsStarted) { activity.PerformStop(); }
                    if (!activity.IsDestroyed) { activity.PerformDestroy(); }
                });
            }
            _stack.Clear();
            AndroidHost.ActivityStarter = null;
        }

        internal void Note(string text) => _notes.Add(text);

        private void Execute(string verb, string rest)
        {
            var screen = new ScreenPrinter(this);
            var name = rest.Length > 1 && rest[0] == '"' && rest[^1] == '"' ? rest[1..^1] : rest;
            switch (verb)
            {
                case "tap":
                case "longtap":
                    screen.Tap(name, verb == "longtap");
                    break;
                case "type":
                    var (target, text) = SplitTarget(rest);
                    screen.Type(target, text);
                    break;
                case "enter":
                    screen.Enter(name);
                    break;
                case "nav":
                    screen.Navigate();
                    break;
                case "menu":
                    screen.SelectMenuItem(name);
                    break;
                case "back":
                    Back();
                    break;
                case "open":
                    DeliverToLauncher(new Intent(Intent.ActionView, Android.Net.Uri.Parse(rest)).AddCategory(Intent.CategoryBrowsable));
                    break;
                case "location":
                    var at = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                    AndroidHost.CurrentLocation = new Location("gps") { Latitude = at[0], Longitude = at[1], Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
                    break;
                case "card":
                    var card = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    int Number(int i) => card.Length > i ? int.Parse(card[i], CultureInfo.InvariantCulture) : 0;
                    CardIOActivity.NextScannedCard = card.Length == 0 ? null : new CreditCard(card[0], Number(1), Number(2), card.ElementAtOrDefault(3), card.ElementAtOrDefault(4));
                    break;
                case "screen":
                case "":
                    break;
                default:
                    Note("unknown command '" + verb + "' (tap, longtap, type, enter, nav, menu, back, open, location, card, screen, quit)");
                    break;
            }
        }

        /// <summary>
        /// The back button: a showing dialog first, then an open drawer, then the activity.
        /// </summary>
        private void Back()
        {
            var dialog = AndroidHost.ShowingDialogs.LastOrDefault();
            var top = TopActivity;
            if (dialog != null)
            {
                dialog.OnBackPressed();
                return;
            }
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

        /// <summary>
        /// A VIEW intent for the app's scheme: to the running launcher activity (single task, OnNewIntent) or a new one.
        /// </summary>
        private void DeliverToLauncher(Intent intent)
        {
            // A running launcher activity is always reused here, whatever launch mode the manifest
            // declares: the activities above it are finished and the intent goes to OnNewIntent.
            // On Android, an activity with the standard launch mode gets a new instance on top
            // instead.
            var index = _stack.FindIndex(e => e.Activity.GetType() == _launcherType);
            if (index < 0)
            {
                Launch(_launcherType, intent, null, -1);
                return;
            }
            while (_stack.Count > index + 1)
            {
                _stack[^1].Activity.Finish();
                Finish(_stack.Count - 1);
            }
            var activity = _stack[index].Activity;
            if (activity.IsResumed) { activity.PerformPause(); }
            activity.PerformNewIntent(intent);
            if (!activity.IsStarted) { activity.PerformRestart(); }
            activity.PerformResume();
        }

        /// <summary>
        /// ActivityStarter: the app's own activities (and the card scanner) run here; others are printed, and the browser hands redirects to the app's scheme back to it.
        /// </summary>
        private bool OnStartActivity(Context context, Intent intent, int requestCode)
        {
            var type = intent.Component?.Type ?? (intent.Component?.ClassName == null ? null : FindType(intent.Component.ClassName));
            var scheme = type == null && intent.Action == Intent.ActionView ? intent.Data?.Scheme : null;
            if (scheme != null && string.Equals(scheme, _dataScheme, StringComparison.OrdinalIgnoreCase))
            {
                AndroidHost.Post(() => Guard(() => DeliverToLauncher(intent)));
                return true;
            }
            if (scheme == "http" || scheme == "https")
            {
                Browse(intent.Data.ToString());
            }
            if (type == null || !typeof(Activity).IsAssignableFrom(type) || type.IsAbstract)
            {
                return false;
            }
            var caller = context as Activity ?? TopActivity;
            AndroidHost.Post(() => Guard(() => Launch(type, intent, caller, requestCode)));
            return true;
        }

        /// <summary>
        /// The browser: loads the page without following redirects; a redirect to the app's scheme is opened in the app.
        /// </summary>
        private void Browse(string url)
        {
            // Only one request is made, and only its Location header is read. A redirect to
            // another http page is not followed and no page is shown, whereas a browser on a
            // device follows the chain and displays the result. A failed or timed-out request
            // (after 5 seconds) is dropped without a note.
            var client = new HttpClient(new Xamarin.Android.Net.AndroidClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(5) };
            client.GetAsync(url).ContinueWith(t =>
            {
                client.Dispose();
                var location = t.Status == TaskStatus.RanToCompletion ? t.Result.Headers.Location : null;
                if (location != null && location.IsAbsoluteUri && string.Equals(location.Scheme, _dataScheme, StringComparison.OrdinalIgnoreCase))
                {
                    AndroidHost.Post(() => Guard(() => DeliverToLauncher(new Intent(Intent.ActionView, Android.Net.Uri.Parse(location.OriginalString)).AddCategory(Intent.CategoryBrowsable))));
                }
            }, TaskScheduler.Default);
        }

        private void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var previous = TopActivity;
            if (previous != null && previous.IsResumed) { previous.PerformPause(); }
            var activity = AndroidHost.CreateActivity(type, intent);
            _stack.Add((activity, caller, requestCode));
            activity.PerformCreate(null);
            if (!activity.IsFinishing) { activity.PerformStart(); }
            if (!activity.IsFinishing) { activity.PerformResume(); }
            if (activity.IsFinishing) { Finish(_stack.Count - 1); }
            else if (previous != null && previous.IsStarted) { previous.PerformStop(); }
        }

        /// <summary>
        /// Ends a finishing activity: its result goes to the caller, the one below resumes, then it is destroyed.
        /// </summary>
        private void Finish(int index)
        {
            var (activity, caller, requestCode) = _stack[index];
            var wasTop = index == _stack.Count - 1;
            if (activity.IsResumed) { Guard(activity.PerformPause); }
            _stack.RemoveAt(index);
            if (requestCode >= 0 && caller != null && _stack.Any(e => e.Activity == caller))
            {
                Guard(() => caller.DispatchActivityResult(requestCode, activity.ResultCode, activity.ResultData));
            }
            var next = TopActivity;
            if (wasTop && next != null)
            {
                Guard(() =>
                {
                    if (!next.IsStarted) { next.PerformRestart(); }
                    if (!next.IsResumed) { next.PerformResume(); }
                });
            }
            if (activity.IsStarted) { Guard(activity.PerformStop); }
            if (!activity.IsDestroyed) { Guard(activity.PerformDestroy); }
        }

        private void BeginCommand()
        {
            _notes.Clear();
            _toasts.Clear();
            _asked.Clear();
            _external.Clear();
            Guard(() => AndroidHost.RunPending());
        }

        /// <summary>
        /// Runs the queue until idle, ending finished activities, and gathers toasts and outside activities.
        /// </summary>
        private string EndCommand()
        {
            for (var round = 0; round < 100; round++)
            {
                if (!Guard(() => AndroidHost.RunUntilIdle(Settle))) { continue; }
                var finishing = _stack.FindLastIndex(e => e.Activity.IsFinishing);
                if (finishing < 0) { break; }
                Finish(finishing);
            }
            lock (AndroidHost.PermissionRequests)
            {
                _asked.AddRange(AndroidHost.PermissionRequests);
                AndroidHost.PermissionRequests.Clear();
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

        /// <summary>
        /// Runs the action; an exception is printed with the screen (in full on stderr). True when it ran through.
        /// </summary>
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

        /// <summary>
        /// "T rest" or "\"T with spaces\" rest".
        /// </summary>
        internal static (string Target, string Text) SplitTarget(string rest)
        {
            var end = rest.StartsWith('"') ? rest.IndexOf('"', 1) : -1;
            if (end > 0) { return (rest.Substring(1, end - 1), rest.Substring(end + 1).TrimStart()); }
            var space = rest.IndexOf(' ');
            return space < 0 ? (rest, string.Empty) : (rest.Substring(0, space), rest.Substring(space + 1));
        }

        private static string AndroidName(XElement element) => (string)element?.Attribute(XName.Get("name", AndroidNs));

        private static bool HasName(XElement filter, string element, string name) => filter.Elements(element).Any(e => AndroidName(e) == name);

        private static string ClassName(string name, string package) => name.StartsWith('.') ? package + name : name;

        private static string ResolveString(string value)
        {
            if (value == null || !value.StartsWith("@string/", StringComparison.Ordinal)) { return value; }
            var id = AndroidHost.GetResourceId("String", value.Substring("@string/".Length));
            return id == 0 ? null : Android.App.Application.Context.Resources.GetString(id);
        }

        /// <summary>
        /// A loaded type by full name (the app's assemblies are loaded first).
        /// </summary>
        private static Type FindType(string fullName)
        {
            foreach (var name in new[] { "DalveDex.Droid", "Android.Support" })
            {
                Assembly.Load(name);
            }
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, false)).FirstOrDefault(t => t != null);
        }
    }
}
