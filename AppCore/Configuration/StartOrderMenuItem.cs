using OloApiClient.Entities;

namespace AppCore.Configuration
{
    /// <summary>
    /// Starts a new order in the given mode: finding a restaurant comes first.
    /// </summary>
    public class StartOrderMenuItem : MenuItemBase
    {
        public StartOrderMenuItem(string title, string icon, OrderMode mode) : base(title, icon) => Mode = mode;
        public OrderMode Mode { get; }
    }
}
