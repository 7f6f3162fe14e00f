namespace AppCore.Configuration
{
    /// <summary>
    /// The signed-in user's recent orders.
    /// </summary>
    public class RecentOrdersMenuItem : MenuItemBase
    {
        public RecentOrdersMenuItem(string title, string icon) : base(title, icon)
        {
        }
    }
}
