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
    public interface IMenu : IJavaObject
    {
        bool HasVisibleItems { get; }
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
    }
    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        string TitleFormattedString { get; }
        Drawable Icon { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        View ActionView { get; }
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
    }
    public static class IMenuItemExtensions
    {
        public static IMenuItem SetTitle(this IMenuItem self, string title) => self.SetTitle(title == null ? null : new Java.Lang.String(title));
    }
    public class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();
        public Menu(Context context) => Context = context;
        public Context Context { get; }
        public Func<IMenuItem, bool> ItemClickHandler { get; set; }
        public IReadOnlyList<IMenuItem> Items => _items;
        public bool HasVisibleItems => _items.Any(i => i.IsVisible);
        /// <summary>
        /// Puts each item last and drops groupId and order, unlike Android, which keeps the group
        /// and places the item by its order among the others.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, itemId) { Title = title };
            _items.Add(item);
            return item;
        }
        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);
        /// <summary>
        /// An index out of range throws .NET's ArgumentOutOfRangeException here, unlike Android,
        /// which throws Java's IndexOutOfBoundsException.
        /// </summary>
        public IMenuItem GetItem(int index) => _items[index];
        public int Size() => _items.Count;
    }
    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly Menu _menu;
        internal MenuItem(Menu menu, int itemId)
        {
            _menu = menu;
            ItemId = itemId;
        }
        public int ItemId { get; }
        public string Title { get; set; }
        public string TitleFormattedString => Title;
        public Drawable Icon { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public View ActionView { get; set; }
        public IMenuItem SetTitle(Java.Lang.ICharSequence title)
        {
            Title = title?.ToString();
            return this;
        }
        public IMenuItem SetIcon(Drawable icon)
        {
            Icon = icon;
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
        public bool PerformClick() => _menu.ItemClickHandler?.Invoke(this) ?? false;
        public override string ToString() => Title ?? string.Empty;
    }
    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;
        public MenuInflater(Context context) => _context = context;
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
            var theme = _context?.Theme;
            string Attr(XElement e, string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
            // Only item elements directly under the root are read, each with group 0 and order 0;
            // unlike Android, items inside group elements and submenus are skipped.
            foreach (var element in parent.Elements().Where(e => e.Name.LocalName == "item"))
            {
                var title = Attr(element, "title");
                var item = menu.Add(groupId, LayoutInflater.ResolveIdReference(Attr(element, "id")), 0, title == null ? null : ResourceStore.UnescapeString(ResourceStore.ResolveValue(title, theme)));
                var icon = Attr(element, "icon");
                if (icon != null) { item.SetIcon(LayoutInflater.DrawableFromAttribute(_context, icon)); }
                item.SetVisible(Attr(element, "visible") != "false");
                item.SetEnabled(Attr(element, "enabled") != "false");
            }
        }
    }
}
