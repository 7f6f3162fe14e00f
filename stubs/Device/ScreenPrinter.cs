// Stand-in for the phone's screen and touch: prints the visible views of the top activity and its dialogs, and finds and taps the view a command names.
using System;
using System.Collections.Generic;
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
using Android.Webkit;
using Android.Widget;
using Menu = Android.Views.Menu;
using MenuItem = Android.Views.MenuItem;

namespace Device
{
    /// <summary>
    /// The screen: an indented tree of the visible views with an id or text (type, #IdName, "text", flags),
    /// list items labelled ListId#N, then the options menu, dialogs, toasts and outside activities. Also finds
    /// the view a command names (ListId#N, id name, visible text) and taps it as a finger would.
    /// </summary>
    internal sealed class ScreenPrinter
    {
        private static Dictionary<int, string> _frameworkIds;
        private readonly Phone _phone;

        public ScreenPrinter(Phone phone)
        {
            _phone = phone;
        }

        private Activity Top => _phone.TopActivity;

        public string Print(IEnumerable<string> toasts, IEnumerable<Intent> external, IEnumerable<string> notes)
        {
            var text = new StringBuilder();
            var top = Top;
            if (top == null)
            {
                text.AppendLine("(no activity: the app has ended)");
            }
            else
            {
                text.AppendLine("== " + top.GetType().Name + " ==");
                var toolbar = Toolbars().FirstOrDefault();
                var title = SafeText(() => toolbar?.Title);
                if (!string.IsNullOrEmpty(title))
                {
                    text.AppendLine("Title: " + Quote(title));
                }
                try
                {
                    var items = MenuItems().Where(i => i.IsVisible).Select(i => Join(IdName(i.ItemId, false), Quote(i.TitleFormattedString), i.IsEnabled ? null : "(disabled)")).ToList();
                    if (items.Count > 0)
                    {
                        text.AppendLine("Menu: " + string.Join(" | ", items));
                    }
                }
                catch (Exception e)
                {
                    text.AppendLine("! error building the options menu: " + e.GetType().Name + ": " + e.Message);
                    Console.Error.WriteLine(e);
                }
                PrintTree(text, top.Window.DecorView, 0);
            }
            foreach (var dialog in Dialogs().Reverse())
            {
                text.AppendLine("== Dialog" + (string.IsNullOrEmpty(dialog.Title) ? string.Empty : " " + Quote(dialog.Title)) + " ==");
                PrintTree(text, dialog.Window.DecorView, 1);
            }
            foreach (var toast in toasts)
            {
                text.AppendLine("Toast: " + Quote(toast));
            }
            foreach (var intent in external)
            {
                text.AppendLine("Started for another app: " + Describe(intent));
            }
            foreach (var note in notes)
            {
                text.AppendLine("! " + note);
            }
            return text.ToString();
        }

        // ---- commands ----

        public void Tap(string name, bool longTap)
        {
            var target = Find(name, false);
            if (target == null)
            {
                return;
            }
            if (target.MenuItem != null)
            {
                Select(target.MenuItem);
            }
            else if (target.Marker != null)
            {
                var map = target.Map;
                if (target.Marker.IsInfoWindowShown)
                {
                    map.PerformInfoWindowClick(target.Marker);
                }
                else
                {
                    map.PerformMarkerClick(target.Marker);
                }
            }
            else if (target.Tab != null)
            {
                target.Tab.Select();
            }
            else if (!Touch(target.View, longTap))
            {
                _phone.Note((longTap ? "longtap" : "tap") + ": nothing on '" + name + "' takes a " + (longTap ? "long click" : "click"));
            }
        }

        public void Type(string name, string text)
        {
            var target = Find(name, true);
            if (target == null)
            {
                return;
            }
            if (!(target.View is TextView field))
            {
                _phone.Note("type: '" + name + "' is no text field");
                return;
            }
            if (!field.Enabled)
            {
                _phone.Note("type: '" + name + "' is disabled");
                return;
            }
            field.RequestFocus();
            field.Text = text;
            if (field is EditText edit)
            {
                edit.SetSelection(edit.Text.Length);
            }
        }

        /// <summary>The toolbar's navigation icon: its own navigation button (the app's animated one) or the built-in one.</summary>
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
                return;
            }
            if (toolbar.PerformNavigationClick())
            {
                return;
            }
            var home = new Menu(toolbar.Context).Add(0, Android.Resource.Id.Home, 0, "Home");
            if (!(Top?.OnMenuItemSelected(0, home) ?? false))
            {
                _phone.Note("nav: the navigation icon did nothing");
            }
        }

        public void SelectMenuItem(string name)
        {
            var item = MenuItems().FirstOrDefault(i => i.IsVisible && Matches(IdName(i.ItemId, false), name))
                ?? MenuItems().FirstOrDefault(i => i.IsVisible && Matches(i.TitleFormattedString, name));
            if (item == null)
            {
                _phone.Note("menu: no visible menu item '" + name + "'");
                return;
            }
            Select(item);
        }

        private void Select(IMenuItem item)
        {
            if (!item.IsEnabled)
            {
                _phone.Note("menu: '" + item.TitleFormattedString + "' is disabled");
                return;
            }
            if (item.ActionView != null && item.ActionView.HasOnClickListeners)
            {
                item.ActionView.PerformClick();
            }
            else if (item is MenuItem menuItem)
            {
                menuItem.PerformClick();
            }
            else
            {
                Top?.PerformOptionsItemSelected(item);
            }
        }

        /// <summary>A click as a finger gives it: the innermost view with a click handler takes it; a view inside a list item without one clicks the item.</summary>
        private bool Touch(View view, bool longTap)
        {
            for (var current = view; current != null; current = current.Parent as View)
            {
                var handles = longTap ? current.HasOnLongClickListeners : current.HasOnClickListeners || current is CompoundButton;
                if (handles)
                {
                    if (!current.Enabled)
                    {
                        _phone.Note("the view is disabled");
                        return true;
                    }
                    return longTap ? current.PerformLongClick() : current.PerformClick();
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
            if (!longTap && view is EditText)
            {
                view.RequestFocus();
                return true;
            }
            return false;
        }

        // ---- finding ----

        private sealed class Target
        {
            public View View;
            public Marker Marker;
            public GoogleMap Map;
            public IMenuItem MenuItem;
            public TabLayout.Tab Tab;
        }

        private Target Find(string name, bool textField)
        {
            var views = TappableViews().ToList();
            var item = Regex.Match(name, @"^(.+)#(\d+)$");
            if (item.Success)
            {
                var list = views.FirstOrDefault(v => IdName(v.Id, true) == item.Groups[1].Value);
                var position = int.Parse(item.Groups[2].Value);
                var found = list == null ? null : ItemOf(list, position);
                if (found == null)
                {
                    _phone.Note("no item " + name + " on the screen");
                }
                return found;
            }
            Func<View, bool> kind = v => !textField || v is EditText;
            var view = views.FirstOrDefault(v => kind(v) && IdName(v.Id, true) == name)
                ?? views.FirstOrDefault(v => kind(v) && string.Equals(IdName(v.Id, true), name, StringComparison.OrdinalIgnoreCase))
                ?? views.FirstOrDefault(v => kind(v) && TextOf(v) == name)
                ?? views.FirstOrDefault(v => kind(v) && Matches(TextOf(v), name))
                ?? views.FirstOrDefault(v => kind(v) && Matches((v as TextView)?.Hint, name))
                ?? views.FirstOrDefault(v => kind(v) && Matches(SafeText(() => v.ContentDescription), name));
            if (view != null)
            {
                return new Target { View = view };
            }
            if (!textField)
            {
                foreach (var map in views.Select(MapOf).Where(m => m != null))
                {
                    var marker = map.Markers.FirstOrDefault(m => m.Visible && Matches(m.Title, name));
                    if (marker != null)
                    {
                        return new Target { Marker = marker, Map = map };
                    }
                }
                var menuItem = MenuItems().FirstOrDefault(i => i.IsVisible && (Matches(IdName(i.ItemId, false), name) || Matches(i.TitleFormattedString, name)));
                if (menuItem != null)
                {
                    return new Target { MenuItem = menuItem };
                }
            }
            _phone.Note("no " + (textField ? "text field" : "view") + " '" + name + "' on the screen");
            return null;
        }

        private static Target ItemOf(View list, int position)
        {
            switch (list)
            {
                case TabLayout tabs:
                    return position < tabs.TabCount ? new Target { Tab = tabs.GetTabAt(position) } : null;
                case AbsListView absList:
                    var itemView = absList.GetItemView(position);
                    return itemView == null ? null : new Target { View = itemView };
                case RecyclerView recycler:
                    var holder = recycler.FindViewHolderForAdapterPosition(position);
                    return holder?.ItemView == null ? null : new Target { View = holder.ItemView };
                case ViewGroup group:
                    var child = group.Children.Where(c => c.Visibility == ViewStates.Visible).ElementAtOrDefault(position);
                    return child == null ? null : new Target { View = child };
                default:
                    return null;
            }
        }

        /// <summary>Views a finger can reach, in search order: dialogs (newest first), an open drawer, the rest of the activity.</summary>
        private IEnumerable<View> TappableViews()
        {
            foreach (var dialog in Dialogs())
            {
                foreach (var view in VisibleViews(dialog.Window.DecorView))
                {
                    yield return view;
                }
            }
            if (Top == null)
            {
                yield break;
            }
            var all = VisibleViews(Top.Window.DecorView).ToList();
            var drawers = new HashSet<View>(all.Where(IsOpenDrawer));
            Func<View, bool> inDrawer = v =>
            {
                for (var current = v; current != null; current = current.Parent as View)
                {
                    if (drawers.Contains(current))
                    {
                        return true;
                    }
                }
                return false;
            };
            foreach (var view in all.Where(inDrawer).Concat(all.Where(v => !inDrawer(v))))
            {
                yield return view;
            }
        }

        /// <summary>The dialogs showing, newest first.</summary>
        private static IEnumerable<Dialog> Dialogs()
        {
            lock (AndroidHost.ShowingDialogs)
            {
                return AndroidHost.ShowingDialogs.Where(d => d.IsShowing && d.Window != null).Reverse().ToList();
            }
        }

        /// <summary>The visible toolbars: in the newest dialog that has one, else in the activity.</summary>
        private IEnumerable<Toolbar> Toolbars()
        {
            foreach (var dialog in Dialogs())
            {
                var inDialog = VisibleViews(dialog.Window.DecorView).OfType<Toolbar>().ToList();
                if (inDialog.Count > 0)
                {
                    return inDialog;
                }
            }
            return Top == null ? Enumerable.Empty<Toolbar>() : TappableViews().OfType<Toolbar>().ToList();
        }

        /// <summary>The options-menu items of the top activity, then those of the visible toolbars' own menus.</summary>
        private IEnumerable<IMenuItem> MenuItems()
        {
            var menus = new List<IMenu>();
            if (Top != null)
            {
                menus.Add(Top.OptionsMenu);
            }
            menus.AddRange(Toolbars().Select(t => t.Menu));
            return menus.Where(m => m != null).SelectMany(m => Enumerable.Range(0, m.Size()).Select(m.GetItem)).ToList();
        }

        /// <summary>The visible views under the root (the root first), depth first.</summary>
        public static IEnumerable<View> VisibleViews(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return root;
            if (root is ViewGroup group)
            {
                foreach (var child in group.Children.ToList())
                {
                    foreach (var view in VisibleViews(child))
                    {
                        yield return view;
                    }
                }
            }
        }

        // ---- printing ----

        private void PrintTree(StringBuilder text, View view, int depth)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var line = Line(view);
            if (line != null)
            {
                text.Append(' ', depth * 2).AppendLine(line);
                depth++;
            }
            if (view is WebView web)
            {
                var page = PageText(web.Url);
                if (!string.IsNullOrEmpty(page))
                {
                    text.Append(' ', depth * 2).AppendLine("| " + page);
                }
            }
            var map = MapOf(view);
            foreach (var marker in map?.Markers.Where(m => m.Visible) ?? Enumerable.Empty<Marker>())
            {
                text.Append(' ', depth * 2).AppendLine(Join("Marker", Quote(marker.Title),
                    string.IsNullOrEmpty(marker.Snippet) ? null : "[snippet: " + marker.Snippet + "]",
                    marker.Position == null ? null : FormattableString.Invariant($"({marker.Position.Latitude}, {marker.Position.Longitude})"),
                    marker.IsInfoWindowShown ? "(info window)" : null));
            }
            if (!(view is ViewGroup group))
            {
                return;
            }
            var listName = IdName((view.Parent as TabLayout ?? view).Id, true);
            foreach (var child in group.Children.ToList())
            {
                var position = ItemPosition(group, child);
                if (position >= 0 && child.Visibility == ViewStates.Visible)
                {
                    text.Append(' ', depth * 2).AppendLine((listName ?? string.Empty) + "#" + position);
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

        /// <summary>The printed line of a view, or null when it has neither id nor text (its children are still printed).</summary>
        private static string Line(View view)
        {
            var appId = IdName(view.Id, false);
            var id = appId ?? IdName(view.Id, true);
            var text = TextOf(view);
            var hint = (view as TextView)?.Hint;
            var drawerOpen = IsOpenDrawer(view);
            var web = view as WebView;
            if (view is Space || appId == null && string.IsNullOrEmpty(text) && string.IsNullOrEmpty(hint) && !drawerOpen && web == null && MapOf(view) == null)
            {
                return null;
            }
            var type = view.GetType().Name;
            var tick = type.IndexOf('`');
            var checkable = view as ICheckable;
            return Join(
                tick < 0 ? type : type.Substring(0, tick),
                id == null ? null : "#" + id,
                !string.IsNullOrEmpty(text) || view is EditText ? Quote(text ?? string.Empty) : null,
                string.IsNullOrEmpty(hint) ? null : "[hint: " + hint + "]",
                string.IsNullOrEmpty((view as TextView)?.Error) ? null : "[error: " + ((TextView)view).Error + "]",
                string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(SafeText(() => view.ContentDescription)) ? "[desc: " + view.ContentDescription + "]" : null,
                web == null ? null : "[url: " + web.Url + "]",
                checkable != null && checkable.Checked ? "(checked)" : null,
                view.Enabled ? null : "(disabled)",
                view.Selected ? "(selected)" : null,
                drawerOpen ? "(drawer open)" : null);
        }

        private static bool IsOpenDrawer(View view) => view.Parent is DrawerLayout drawer && drawer.IsDrawerView(view) && drawer.IsDrawerOpen(view);

        private static string TextOf(View view)
        {
            switch (view)
            {
                case TextView textView:
                    return SafeText(() => textView.Text);
                case Toolbar toolbar:
                    var title = SafeText(() => toolbar.Title);
                    return VisibleViews(toolbar).OfType<TextView>().Any(t => t.Text == title) ? null : title;
                default:
                    return null;
            }
        }

        private static GoogleMap MapOf(View view) => GoogleMap.AllMaps.FirstOrDefault(m => m.View == view);

        /// <summary>The id's name: the app's resource name, or (withFramework) "android:Name" for framework ids; null when unnamed.</summary>
        private static string IdName(int id, bool withFramework)
        {
            if (id == View.NoId || id == 0)
            {
                return null;
            }
            var entry = AndroidHost.GetResourceEntry(id);
            if (entry != null && entry.Value.Key == "Id")
            {
                return entry.Value.Value;
            }
            if (!withFramework)
            {
                return null;
            }
            if (_frameworkIds == null)
            {
                var ids = new Dictionary<int, string>();
                foreach (var field in typeof(Android.Resource.Id).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    ids[(int)field.GetValue(null)] = "android:" + field.Name;
                }
                _frameworkIds = ids;
            }
            return _frameworkIds.TryGetValue(id, out var name) ? name : null;
        }

        /// <summary>The text a local page shows (an asset or data: URL), tags stripped; null for other pages.</summary>
        private static string PageText(string url)
        {
            string html = null;
            const string assetPrefix = "file:///android_asset/";
            if (url != null && url.StartsWith(assetPrefix, StringComparison.OrdinalIgnoreCase))
            {
                var path = Path.Combine(AndroidHost.AssetsDirectory ?? string.Empty, Uri.UnescapeDataString(url.Substring(assetPrefix.Length).Split('?', '#')[0]));
                html = File.Exists(path) ? File.ReadAllText(path) : "(missing asset)";
            }
            else if (url != null && url.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && url.Contains(","))
            {
                html = Uri.UnescapeDataString(url.Substring(url.IndexOf(',') + 1));
            }
            if (html == null)
            {
                return null;
            }
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), @"\s+", " ").Trim();
            return text.Length > 400 ? text.Substring(0, 400) + "..." : text;
        }

        private static string Describe(Intent intent)
        {
            var parts = new List<string> { intent.ToString() };
            foreach (var key in intent.Extras.KeySet())
            {
                var value = intent.Extras.Get(key);
                parts.Add(key + "=" + (value is string[] array ? string.Join(",", array) : value?.ToString()));
            }
            return string.Join(" ", parts);
        }

        private static bool Matches(string value, string name) => value != null && string.Equals(value.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase);

        private static string SafeText(Func<string> read)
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

        private static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
    }
}
