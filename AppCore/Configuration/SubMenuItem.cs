using System.Collections.Generic;

namespace AppCore.Configuration
{
    /// <summary>
    /// Opens a nested menu of further items.
    /// </summary>
    public class SubMenuItem : MenuItemBase
    {
        public SubMenuItem(string title, string icon, IList<IMenuItem> items) : base(title, icon) => Items = items ?? new List<IMenuItem>();
        public IList<IMenuItem> Items { get; }
    }
}
