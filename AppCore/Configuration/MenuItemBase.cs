/*
 * Stores the title and icon shared by all menu items; ToString gives the title.
 */
namespace AppCore.Configuration
{
    public abstract class MenuItemBase : IMenuItem
    {
        protected MenuItemBase(string title, string icon)
        {
            Title = title;
            Icon = icon;
        }

        public string Title { get; }
        public string Icon { get; }
        public override string ToString() => Title;
    }
}
