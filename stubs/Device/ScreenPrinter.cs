// Stand-in for the phone's screen and touch: prints the visible views of the top activity and its dialogs, and finds and taps the view a command names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using MenuItem = Android.Views.MenuItem;
namespace Device
{
    /// <summary>
    /// The screen: an indented tree of the visible views with an id or text (type, #IdName, "text", flags), list items
    /// labelled ListId#N, then dialogs, permission requests, toasts and outside activities. Finds the view a command names
    /// (ListId#N, id name, visible text) and touches it as a finger would.
    /// </summary>
    internal sealed class ScreenPrinter
    {
        private static Dictionary<int, string> _frameworkIds;
        private readonly Phone _phone;

        public ScreenPrinter(Phone phone) => _phone = phone;

        private Activity Top => _phone.TopActivity;

        public string Print(IEnumerable<string> asked, IEnumerable<string> toasts, IEnumerable<Intent> external, IEnumerable<string> notes)
        {
            var text = new StringBuilder();
            if (Top == null)
            {
                text.AppendLine("(no activity: the app has ended)");
            }
            else
            {
                text.AppendLine("== " + Top.GetType().Name + " ==");
                var title = Safe(() => Toolbars().FirstOrDefault()?.Title);
                if (!string.IsNullOrEmpty(title)) { text.AppendLine("Title: " + Quote(title)); }
                try
                {
                    var items = MenuItems().Where(i => i.IsVisible).Select(i => Join(IdName(i.ItemId, false), Quote(i.TitleFormattedString), i.IsEnabled ? null : "(disabled)")).ToList();
                    if (items.Count > 0) { text.AppendLine("Menu: " + string.Join(" | ", items)); }
                }
                catch (Exception e)
                {
                    text.AppendLine("! error building the options menu: " + e.GetType().Name + ": " + e.Message);
                }
                PrintTree(text, Top.Window.DecorView, 0);
            }
            foreach (var dialog in Dialogs().AsEnumerable().Reverse())
            {
                text.AppendLine("== Dialog" + (string.IsNullOrEmpty(dialog.Title) ? string.Empty : " " + Quote(dialog.Title)) + " ==");
                PrintTree(text, dialog.Window.DecorView, 1);
            }
            foreach (var permission in asked) { text.AppendLine("Permission asked: " + permission); }
            foreach (var toast in toasts) { text.AppendLine("Toast: " + Quote(toast)); }
            foreach (var intent in external) { text.AppendLine("Started for another app: " + Describe(intent)); }
            foreach (var note in notes) { text.AppendLine("! " + note); }
            return text.ToString();
        }

        public void Tap(string name, bool longTap)
        {
            // The target is chosen by name, not by position, so a view lying under another view
            // still takes the tap. On a device, the touch goes to whatever view is drawn at the
            // finger's point.
            var target = Find(name, false);
            if (target is IMenuItem item)
            {
                Select(item);
            }
            else if (target is Marker marker)
            {
                var map = GoogleMap.AllMaps.First(m => m.Markers.Contains(marker));
                // When the marker's info window is shown, tapping the marker clicks the info
                // window. On a real map, the marker and its info window are separate targets, and
                // tapping the marker again raises a marker click.
                if (marker.IsInfoWindowShown) { map.PerformInfoWindowClick(marker); }
                else { map.PerformMarkerClick(marker); }
            }
            else if (target is TabLayout.Tab tab)
            {
                tab.Select();
            }
            else if (target is View view && !Touch(view, longTap))
            {
                _phone.Note((longTap ? "longtap" : "tap") + ": nothing on '" + name + "' takes a " + (longTap ? "long click" : "click"));
            }
        }

        public void Type(string name, string text)
        {
            var picker = TappableViews().FirstOrDefault(v => (v is DatePicker || v is TimePicker) && Matches(IdName(v.Id, true), name));
            if (picker != null)
            {
                Pick(picker, DateTime.Parse(text, CultureInfo.InvariantCulture));
            }
            else if (Field(name) is TextView field)
            {
                field.RequestFocus();
                // The whole text replaces the field's content in one assignment. A keyboard on a
                // device commits text through the input connection as it is typed.
                field.Text = text;
                (field as EditText)?.SetSelection(field.Text.Length);
            }
        }

        /// <summary>
        /// Turns a date picker to the day, or a time picker's spinners to the hour and minute (on a spinner with listed values, the one shown).
        /// </summary>
        private static void Pick(View picker, DateTime at)
        {
            if (picker is DatePicker date)
            {
                date.UpdateDate(at.Year, at.Month - 1, at.Day);
                return;
            }
            var time = (TimePicker)picker;
            var minutes = VisibleViews(time).OfType<NumberPicker>().ElementAt(1).GetDisplayedValues();
            time.Hour = at.Hour;
            time.Minute = minutes == null ? at.Minute : Array.IndexOf(minutes, at.ToString("mm", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The keyboard's action key on the field (its IME action, Done when it has none).
        /// </summary>
        public void Enter(string name)
        {
            if (Field(name) is TextView field)
            {
                var action = (ImeAction)((int)field.ImeOptions & 0xff);
                field.OnEditorAction(action == ImeAction.Unspecified ? ImeAction.Done : action);
            }
        }

        private TextView Field(string name)
        {
            var field = Find(name, true) as TextView;
            if (field != null && !field.Enabled)
            {
                _phone.Note("'" + name + "' is disabled");
                return null;
            }
            return field;
        }

        /// <summary>
        /// The toolbar's navigation icon: its own navigation button (the app's animated one) or the built-in one.
        /// </summary>
        public void Navigate()
        {
            var toolbar = Toolbars().FirstOrDefault();
            if (toolbar == null)
            {
                _phone.Note("nav: no toolbar on the screen");
                return;
            }
            var button = VisibleViews(toolbar).FirstOrDefault(v => v != toolbar && v.HasOnClickListeners && (IdName(v.Id, false) ?? string.Empty).Contains("Navigation"));
            if (button != null)
            {
                button.PerformClick();
            }
            else if (!toolbar.PerformNavigationClick() && !(Top?.OnMenuItemSelected(0, new Menu(toolbar.Context).Add(0, Android.Resource.Id.Home, 0, "Home")) ?? false))
            {
                _phone.Note("nav: the navigation icon did nothing");
            }
        }

        public void SelectMenuItem(string name)
        {
            var item = MenuItems().FirstOrDefault(i => i.IsVisible && Matches(IdName(i.ItemId, false), name))
                ?? MenuItems().FirstOrDefault(i => i.IsVisible && Matches(i.TitleFormattedString, name));
            if (item == null) { _phone.Note("menu: no visible menu item '" + name + "'"); }
            else { Select(item); }
        }

        private void Select(IMenuItem item)
        {
            if (!item.IsEnabled) { _phone.Note("menu: '" + item.TitleFormattedString + "' is disabled"); }
            else if (item.ActionView != null && item.ActionView.HasOnClickListeners) { item.ActionView.PerformClick(); }
            else if (item is MenuItem menuItem) { menuItem.PerformClick(); }
            else { Top?.PerformOptionsItemSelected(item); }
        }

        /// <summary>
        /// A click as a finger gives it: the innermost view with a click handler takes it; a view inside a list item without one clicks the item.
        /// </summary>
        private bool Touch(View view, bool longTap)
        {
            for (var current = view; current != null; current = current.Parent as View)
            {
                if (longTap ? current.HasOnLongClickListeners : current.HasOnClickListeners || current is CompoundButton)
                {
                    if (!current.Enabled)
                    {
                        _phone.Note("the view is disabled");
                        return true;
                    }
                    // A finger: touch down, touch up, then the click, unless a touch handler took the gesture.
                    var t = Environment.TickCount64;
                    // Both events carry coordinates 0,0 and the same time, so a handler sees a
                    // touch at the view's top-left corner with no time held. A finger lands where
                    // it touches. A long tap is given by calling PerformLongClick, not by holding
                    // past the long-press timeout.
                    bool Touched(MotionEventActions a) => current.DispatchTouchEvent(MotionEvent.Obtain(t, t, a, 0, 0, 0));
                    if (Touched(MotionEventActions.Down)) { return Touched(MotionEventActions.Up) || true; }
                    var result = !longTap || current.PerformLongClick();
                    return Touched(MotionEventActions.Up) || (longTap ? result : current.PerformClick() || current is CompoundButton);
                }
                if (current.Parent is AdapterView list)
                {
                    var position = list.GetPositionForView(current);
                    if (position >= 0 && position < list.Count)
                    {
                        var id = list.GetItemIdAtPosition(position);
                        return longTap ? list.PerformItemLongClick(current, position, id) : list.PerformItemClick(current, position, id);
                    }
                }
            }
            if (!longTap && view is EditText) { return view.RequestFocus(); }
            var inner = VisibleViews(view).Skip(1).Where(v => longTap ? v.HasOnLongClickListeners : v.HasOnClickListeners).ToList();
            return inner.Count == 1 && Touch(inner[0], longTap);
        }

        /// <summary>
        /// The view, list item, tab, map marker or menu item the name means; null (with a note) when none.
        /// </summary>
        private object Find(string name, bool textField)
        {
            // A showing dialog is modal: only the newest one's views take a finger.
            var dialog = Dialogs().FirstOrDefault();
            var views = (dialog == null ? TappableViews() : VisibleViews(dialog.Window.DecorView)).ToList();
            var item = Regex.Match(name, @"^(.+)#(\d+)$");
            if (item.Success)
            {
                var list = views.FirstOrDefault(v => IdName(v.Id, true) == item.Groups[1].Value);
                var found = list == null ? null : ItemOf(list, int.Parse(item.Groups[2].Value));
                if (found == null) { _phone.Note("no item " + name + " on the screen"); }
                return found;
            }
            var candidates = views.Where(v => !textField || v is EditText).ToList();
            if (!textField)
            {
                // Within one window (dialog, open drawer, activity), views that take a tap come before plain labels of the same text.
                View Root(View v) => v.Parent is View p && !IsOpenDrawer(v) ? Root(p) : v;
                var roots = candidates.Select(Root).Distinct().ToList();
                candidates = candidates.OrderBy(v => roots.IndexOf(Root(v))).ThenBy(v => TakesTap(v) ? 0 : 1).ToList();
            }
            var view = candidates.FirstOrDefault(v => IdName(v.Id, true) == name)
                ?? candidates.FirstOrDefault(v => TextOf(v) == name)
                ?? candidates.FirstOrDefault(v => Matches(IdName(v.Id, true), name) || Matches(TextOf(v), name))
                ?? candidates.FirstOrDefault(v => Matches((v as TextView)?.Hint, name) || Matches(Safe(() => v.ContentDescription), name));
            if (view == null && textField)
            {
                var holder = views.FirstOrDefault(v => IdName(v.Id, true) == name) ?? views.FirstOrDefault(v => Matches(IdName(v.Id, true), name));
                view = VisibleViews(holder).OfType<EditText>().FirstOrDefault();
            }
            if (view != null) { return view; }
            if (!textField && dialog == null)
            {
                var marker = views.Select(MapOf).Where(m => m != null).SelectMany(m => m.Markers).FirstOrDefault(m => m.Visible && Matches(m.Title, name));
                if (marker != null) { return marker; }
                var menuItem = MenuItems().FirstOrDefault(i => i.IsVisible && (Matches(IdName(i.ItemId, false), name) || Matches(i.TitleFormattedString, name)));
                if (menuItem != null) { return menuItem; }
            }
            _phone.Note("no " + (textField ? "text field" : "view") + " '" + name + "' on the screen");
            return null;
        }

        private static bool TakesTap(View v) => v != null && (v.HasOnClickListeners || v is CompoundButton || v.Parent is AdapterView || TakesTap(v.Parent as View));

        private static object ItemOf(View list, int position) => list switch
        {
            TabLayout tabs => position < tabs.TabCount ? tabs.GetTabAt(position) : null,
            AbsListView absList => absList.GetItemView(position),
            RecyclerView recycler => recycler.FindViewHolderForAdapterPosition(position)?.ItemView,
            ViewGroup group => group.Children.Where(c => c.Visibility == ViewStates.Visible).ElementAtOrDefault(position),
            _ => null,
        };

        /// <summary>
        /// Views a finger can reach, in search order: dialogs (newest first), an open drawer, the rest of the activity.
        /// </summary>
        private IEnumerable<View> TappableViews()
        {
            var views = Dialogs().SelectMany(d => VisibleViews(d.Window.DecorView)).ToList();
            var all = Top == null ? new List<View>() : VisibleViews(Top.Window.DecorView).ToList();
            bool InDrawer(View v) => v != null && (IsOpenDrawer(v) || InDrawer(v.Parent as View));
            return views.Concat(all.Where(InDrawer)).Concat(all.Where(v => !InDrawer(v)));
        }

        private static List<Dialog> Dialogs()
        {
            lock (AndroidHost.ShowingDialogs)
            {
                return AndroidHost.ShowingDialogs.Where(d => d.IsShowing && d.Window != null).Reverse().ToList();
            }
        }

        /// <summary>
        /// The visible toolbars: in the newest dialog that has one, else in the activity.
        /// </summary>
        private List<Toolbar> Toolbars() =>
            Dialogs().Select(d => VisibleViews(d.Window.DecorView).OfType<Toolbar>().ToList()).FirstOrDefault(l => l.Count > 0)
            ?? TappableViews().OfType<Toolbar>().ToList();

        /// <summary>
        /// The options-menu items of the top activity, then those of the visible toolbars' own menus.
        /// </summary>
        private List<IMenuItem> MenuItems()
        {
            var menus = Toolbars().Select(t => t.Menu).Prepend(Top?.OptionsMenu).Where(m => m != null);
            return menus.SelectMany(m => Enumerable.Range(0, m.Size()).Select(m.GetItem)).ToList();
        }

        public static IEnumerable<View> VisibleViews(View root) =>
            root == null || root.Visibility != ViewStates.Visible ? Enumerable.Empty<View>()
            : new[] { root }.Concat((root as ViewGroup)?.Children.ToList().SelectMany(VisibleViews) ?? Enumerable.Empty<View>());

        private void PrintTree(StringBuilder text, View view, int depth)
        {
            if (view == null || view.Visibility != ViewStates.Visible) { return; }
            var line = Line(view);
            if (line != null) { text.Append(' ', 2 * depth++).AppendLine(line); }
            var page = view is WebView web ? PageText(web.Url) : null;
            if (!string.IsNullOrEmpty(page)) { text.Append(' ', 2 * depth).AppendLine("| " + page); }
            foreach (var marker in MapOf(view)?.Markers.Where(m => m.Visible) ?? Enumerable.Empty<Marker>())
            {
                text.Append(' ', 2 * depth).AppendLine(Join("Marker", Quote(marker.Title), string.IsNullOrEmpty(marker.Snippet) ? null : "[snippet: " + marker.Snippet + "]",
                    marker.Position == null ? null : FormattableString.Invariant($"({marker.Position.Latitude}, {marker.Position.Longitude})"), marker.IsInfoWindowShown ? "(info window)" : null));
            }
            if (view is not ViewGroup group) { return; }
            var listName = IdName((view.Parent as TabLayout ?? view).Id, true);
            foreach (var child in group.Children.ToList())
            {
                var position = ItemPosition(group, child);
                if (position >= 0 && child.Visibility == ViewStates.Visible)
                {
                    text.Append(' ', 2 * depth).AppendLine(listName + "#" + position);
                    PrintTree(text, child, depth + 1);
                }
                else
                {
                    PrintTree(text, child, depth);
                }
            }
        }

        private static int ItemPosition(ViewGroup list, View child)
        {
            switch (list)
            {
                case ViewGroup strip when strip.Parent is TabLayout:
                    return strip.IndexOfChild(child);
                case AdapterView adapterView:
                    var position = adapterView.GetPositionForView(child);
                    return position < adapterView.Count ? position : -1;
                case RecyclerView recycler:
                    return recycler.GetChildAdapterPosition(child);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// The printed line of a view, or null when it has neither id nor text (its children are still printed).
        /// </summary>
        private static string Line(View view)
        {
            var appId = IdName(view.Id, false);
            var text = TextOf(view);
            var hint = (view as TextView)?.Hint;
            var error = (view as TextView)?.Error;
            var drawerOpen = IsOpenDrawer(view);
            var web = view as WebView;
            if (view is Space || appId == null && string.IsNullOrEmpty(text) && string.IsNullOrEmpty(hint) && !drawerOpen && web == null && MapOf(view) == null)
            {
                return null;
            }
            var type = view.GetType().Name;
            var description = string.IsNullOrEmpty(text) ? Safe(() => view.ContentDescription) : null;
            return Join(
                type.Split('`')[0],
                "#" + (appId ?? IdName(view.Id, true)),
                !string.IsNullOrEmpty(text) || view is EditText ? Quote(text) : null,
                string.IsNullOrEmpty(hint) ? null : "[hint: " + hint + "]",
                string.IsNullOrEmpty(error) ? null : "[error: " + error + "]",
                string.IsNullOrEmpty(description) ? null : "[desc: " + description + "]",
                web == null ? null : "[url: " + web.Url + "]",
                view is ICheckable { Checked: true } ? "(checked)" : null,
                view.Enabled ? null : "(disabled)",
                view.Selected ? "(selected)" : null,
                drawerOpen ? "(drawer open)" : null);
        }

        private static bool IsOpenDrawer(View view) => view.Parent is DrawerLayout drawer && drawer.IsDrawerView(view) && drawer.IsDrawerOpen(view);

        private static string TextOf(View view)
        {
            if (view is TextView textView) { return Safe(() => textView.Text); }
            var title = view is Toolbar toolbar ? Safe(() => toolbar.Title) : null;
            return title == null || VisibleViews(view).OfType<TextView>().Any(t => t.Text == title) ? null : title;
        }

        private static GoogleMap MapOf(View view) => GoogleMap.AllMaps.FirstOrDefault(m => m.View == view);

        /// <summary>
        /// The id's name: the app's resource name, or (withFramework) "android:Name"; null when unnamed.
        /// </summary>
        private static string IdName(int id, bool withFramework)
        {
            var entry = id == View.NoId || id == 0 ? null : AndroidHost.GetResourceEntry(id);
            if (entry?.Key == "Id") { return entry.Value.Value; }
            _frameworkIds = _frameworkIds ?? typeof(Android.Resource.Id).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
                .GroupBy(f => (int)f.GetValue(null)).ToDictionary(g => g.Key, g => "android:" + g.First().Name);
            return withFramework && _frameworkIds.TryGetValue(id, out var name) ? name : null;
        }

        /// <summary>
        /// The text a local page shows (an asset or data: URL), tags stripped; null for other pages.
        /// </summary>
        private static string PageText(string url)
        {
            // Only asset and data: pages give text. A WebView on a device also loads http and
            // https pages, which are printed here with their URL but no page text.
            const string assets = "file:///android_asset/";
            string html = null;
            if (url != null && url.StartsWith(assets, StringComparison.OrdinalIgnoreCase))
            {
                var path = Path.Combine(AndroidHost.AssetsDirectory ?? string.Empty, Uri.UnescapeDataString(url.Substring(assets.Length).Split('?', '#')[0]));
                html = File.Exists(path) ? File.ReadAllText(path) : "(missing asset)";
            }
            else if (url != null && url.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && url.Contains(','))
            {
                html = Uri.UnescapeDataString(url.Substring(url.IndexOf(',') + 1));
            }
            if (html == null) { return null; }
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), @"\s+", " ").Trim();
            return text.Length > 400 ? text.Substring(0, 400) + "..." : text;
        }

        private static string Describe(Intent intent) =>
            Join(intent.ToString(), string.Join(" ", intent.Extras.KeySet().Select(k => k + "=" + (intent.Extras.Get(k) is string[] a ? string.Join(",", a) : intent.Extras.Get(k)))));

        private static bool Matches(string value, string name) => value != null && string.Equals(value.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase);

        private static string Safe(Func<string> read)
        {
            try
            {
                return read();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Quote(string text) => "\"" + (text ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";

        private static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p) && p != "#"));
    }
}
