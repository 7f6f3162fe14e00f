namespace AppCore.Configuration
{
    /// <summary>
    /// The signed-in user's favourite orders.
    /// </summary>
    public class FavoritesMenuItem : MenuItemBase
    {
        public FavoritesMenuItem(string title, string icon) : base(title, icon)
        {
        }
    }
}
