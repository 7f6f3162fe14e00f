// Stand-in for Mono.Android's android.view menus: IMenu/IMenuItem model, and MenuInflater reading src/Resources/menu/*.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
        CollapseActionView = 8,
    }

    public enum MenuAppendFlags
    {
        None = 0,
        AppendToGroup = 1,
    }

    public interface IMenu : IJavaObject
    {
        bool HasVisibleItems { get; }
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        ISubMenu AddSubMenu(string title);
        ISubMenu AddSubMenu(int groupId, int itemId, int order, string title);
        void Clear();
        void Close();
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        void RemoveGroup(int groupId);
        void RemoveItem(int id);
        void SetGroupVisible(int group, bool visible);
        void SetGroupEnabled(int group, bool enabled);
        int Size();
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
        ISubMenu SetHeaderTitle(string title);
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string TitleFormattedString { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        Drawable Icon { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        View ActionView { get; }
        ShowAsAction ShowAsActionFlags { get; }
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetTitle(int title);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
        IMenuItem SetContentDescription(Java.Lang.ICharSequence contentDescription);
        Java.Lang.ICharSequence ContentDescriptionFormatted { get; }
    }

    public static class IMenuItemExtensions
    {
        public static IMenuItem SetTitle(this IMenuItem self, string title) => self.SetTitle(title == null ? null : new Java.Lang.String(title));

        public static IMenuItem SetContentDescription(this IMenuItem self, string description) => self.SetContentDescription(description == null ? null : new Java.Lang.String(description));
    }

    /// <summary>A menu: ordered items (stand-in concrete class, usable by toolbars and the activity's options menu).</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();

        public Menu(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>Raised when an item of this menu is clicked through MenuItem.PerformClick.</summary>
        public Func<IMenuItem, bool> ItemClickHandler { get; set; }

        public IReadOnlyList<IMenuItem> Items => _items.OrderBy(i => i.Order).ThenBy(i => i.Sequence).Cast<IMenuItem>().ToList();

        public bool HasVisibleItems => _items.Any(i => i.IsVisible);

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public IMenuItem Add(int titleRes) => Add(0, 0, 0, titleRes);

        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, Context?.Resources.GetString(titleRes));

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, groupId, itemId, order, _items.Count) { Title = title };
            _items.Add(item);
            return item;
        }

        public ISubMenu AddSubMenu(string title) => AddSubMenu(0, 0, 0, title);

        public ISubMenu AddSubMenu(int groupId, int itemId, int order, string title)
        {
            var item = (MenuItem)Add(groupId, itemId, order, title);
            var sub = new SubMenu(Context, item);
            item.SubMenuInternal = sub;
            return sub;
        }

        public void Clear() => _items.Clear();

        public void Close()
        {
        }

        public IMenuItem FindItem(int id)
        {
            foreach (var item in _items)
            {
                if (item.ItemId == id)
                {
                    return item;
                }
                var inSub = item.SubMenuInternal?.FindItem(id);
                if (inSub != null)
                {
                    return inSub;
                }
            }
            return null;
        }

        public IMenuItem GetItem(int index) => Items[index];

        public void RemoveGroup(int groupId) => _items.RemoveAll(i => i.GroupId == groupId);

        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);

        public void SetGroupVisible(int group, bool visible)
        {
            foreach (var item in _items.Where(i => i.GroupId == group))
            {
                item.SetVisible(visible);
            }
        }

        public void SetGroupEnabled(int group, bool enabled)
        {
            foreach (var item in _items.Where(i => i.GroupId == group))
            {
                item.SetEnabled(enabled);
            }
        }

        public int Size() => _items.Count;

        /// <summary>Clicks an item: its own click handler, else the menu's ItemClickHandler.</summary>
        public bool PerformItemAction(IMenuItem item) => ((MenuItem)item).PerformClick();
    }

    public class SubMenu : Menu, ISubMenu
    {
        public SubMenu(Context context, IMenuItem item)
            : base(context)
        {
            Item = item;
        }

        public IMenuItem Item { get; }

        public string HeaderTitle { get; private set; }

        public ISubMenu SetHeaderTitle(string title)
        {
            HeaderTitle = title;
            return this;
        }
    }

    /// <summary>One item of a menu.</summary>
    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly Menu _menu;
        private EventHandler<MenuItemOnMenuItemClickEventArgs> _click;

        internal MenuItem(Menu menu, int groupId, int itemId, int order, int sequence)
        {
            _menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            Sequence = sequence;
        }

        internal int Sequence { get; }
        internal SubMenu SubMenuInternal { get; set; }

        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string Title { get; set; }
        public string TitleFormattedString => Title;
        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
        public Drawable Icon { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool HasSubMenu => SubMenuInternal != null;
        public ISubMenu SubMenu => SubMenuInternal;
        public View ActionView { get; private set; }
        public ShowAsAction ShowAsActionFlags { get; private set; }
        public Java.Lang.ICharSequence ContentDescriptionFormatted { get; private set; }
        public string ActionViewClass { get; internal set; }

        public event EventHandler<MenuItemOnMenuItemClickEventArgs> MenuItemClick
        {
            add => _click += value;
            remove => _click -= value;
        }

        public IMenuItem SetTitle(Java.Lang.ICharSequence title)
        {
            Title = title?.ToString();
            return this;
        }

        public IMenuItem SetTitle(int title)
        {
            Title = _menu.Context?.Resources.GetString(title);
            return this;
        }

        public IMenuItem SetIcon(Drawable icon)
        {
            Icon = icon;
            return this;
        }

        public IMenuItem SetIcon(int iconRes)
        {
            Icon = iconRes == 0 ? null : (_menu.Context?.Resources ?? Resources.System).GetDrawable(iconRes);
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetChecked(bool @checked)
        {
            IsChecked = @checked;
            return this;
        }

        public IMenuItem SetCheckable(bool checkable)
        {
            IsCheckable = checkable;
            return this;
        }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            return this;
        }

        public IMenuItem SetActionView(int resId)
        {
            ActionView = LayoutInflater.From(_menu.Context).Inflate(resId, null, false);
            return this;
        }

        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsActionFlags = actionEnum;

        public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum)
        {
            ShowAsActionFlags = actionEnum;
            return this;
        }

        public IMenuItem SetContentDescription(Java.Lang.ICharSequence contentDescription)
        {
            ContentDescriptionFormatted = contentDescription;
            return this;
        }

        /// <summary>Runs the item's own click handler, else the menu's handler; true if handled.</summary>
        public bool PerformClick()
        {
            if (_click != null)
            {
                var args = new MenuItemOnMenuItemClickEventArgs(true, this);
                _click(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return _menu.ItemClickHandler?.Invoke(this) ?? false;
        }

        public override string ToString() => Title ?? string.Empty;
    }

    public class MenuItemOnMenuItemClickEventArgs : EventArgs
    {
        public MenuItemOnMenuItemClickEventArgs(bool handled, IMenuItem item)
        {
            Handled = handled;
            Item = item;
        }

        public bool Handled { get; set; }
        public IMenuItem Item { get; }
    }

    /// <summary>Fills a menu from a menu XML file (src/Resources/menu).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            var file = ResourceStore.FindFile(menuRes, "menu");
            if (file == null)
            {
                throw new Resources.NotFoundException("Menu resource ID #0x" + menuRes.ToString("x") + " (" + AndroidHost.GetResourceName(menuRes) + ")");
            }
            var doc = XDocument.Load(file);
            AddItems(doc.Root, menu, 0);
        }

        private void AddItems(XElement parent, IMenu menu, int groupId)
        {
            XName A(string name) => XName.Get(name, ResourceStore.AndroidNamespace);
            string Attr(XElement e, string name)
            {
                var value = e.Attribute(A(name))?.Value;
                if (value == null)
                {
                    value = e.Attributes().FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName != ResourceStore.AndroidNamespace)?.Value;
                }
                return value;
            }
            foreach (var element in parent.Elements())
            {
                if (element.Name.LocalName == "group")
                {
                    var group = LayoutInflater.ResolveIdReference(Attr(element, "id"));
                    AddItems(element, menu, group == View.NoId ? 0 : group);
                    continue;
                }
                if (element.Name.LocalName != "item")
                {
                    continue;
                }
                var idText = Attr(element, "id");
                var id = idText == null ? 0 : LayoutInflater.ResolveIdReference(idText);
                var titleRaw = Attr(element, "title");
                var title = titleRaw == null ? null : ResourceStore.UnescapeString(ResourceStore.ResolveValue(titleRaw, SafeTheme()));
                var orderText = Attr(element, "orderInCategory");
                var order = orderText != null && int.TryParse(orderText, out var o) ? o : 0;
                IMenuItem item;
                var subMenuElement = element.Element("menu");
                if (subMenuElement != null)
                {
                    var sub = menu.AddSubMenu(groupId, id, order, title);
                    AddItems(subMenuElement, sub, 0);
                    item = sub.Item;
                }
                else
                {
                    item = menu.Add(groupId, id, order, title);
                }
                var icon = Attr(element, "icon");
                if (icon != null)
                {
                    item.SetIcon(LayoutInflater.DrawableFromAttribute(_context, icon));
                }
                var visible = Attr(element, "visible");
                if (visible != null)
                {
                    item.SetVisible(visible != "false");
                }
                var enabled = Attr(element, "enabled");
                if (enabled != null)
                {
                    item.SetEnabled(enabled != "false");
                }
                var checkable = Attr(element, "checkable");
                if (checkable != null)
                {
                    item.SetCheckable(checkable == "true");
                }
                var isChecked = Attr(element, "checked");
                if (isChecked != null)
                {
                    item.SetChecked(isChecked == "true");
                }
                var description = Attr(element, "contentDescription");
                if (description != null)
                {
                    item.SetContentDescription(new Java.Lang.String(ResourceStore.UnescapeString(ResourceStore.ResolveValue(description, SafeTheme()))));
                }
                var show = Attr(element, "showAsAction");
                if (show != null)
                {
                    var flags = ShowAsAction.Never;
                    foreach (var part in show.Split('|'))
                    {
                        switch (part.Trim())
                        {
                            case "ifRoom": flags |= ShowAsAction.IfRoom; break;
                            case "always": flags |= ShowAsAction.Always; break;
                            case "withText": flags |= ShowAsAction.WithText; break;
                            case "collapseActionView": flags |= ShowAsAction.CollapseActionView; break;
                        }
                    }
                    item.SetShowAsAction(flags);
                }
                var actionLayout = Attr(element, "actionLayout");
                if (actionLayout != null)
                {
                    var layoutId = ResourceStore.ReferenceId(actionLayout);
                    if (layoutId != 0)
                    {
                        item.SetActionView(layoutId);
                    }
                }
                var actionViewClass = Attr(element, "actionViewClass");
                if (actionViewClass != null && item is MenuItem concrete)
                {
                    concrete.ActionViewClass = actionViewClass;
                    var type = LayoutInflater.FindViewType(actionViewClass);
                    if (type != null)
                    {
                        item.SetActionView(LayoutInflater.Instantiate(type, _context, null));
                    }
                }
            }
        }

        private Resources.Theme SafeTheme()
        {
            try
            {
                return _context?.Theme;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
