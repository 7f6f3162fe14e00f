namespace AppCore.Configuration
{
    /// <summary>
    /// The details of the last order placed as a guest on this device.
    /// </summary>
    public class ViewMostRecentGuestOrderMenuItem : MenuItemBase
    {
        public ViewMostRecentGuestOrderMenuItem(string title, string icon) : base(title, icon)
        {
        }
    }
}
