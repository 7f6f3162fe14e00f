namespace AppCore.Configuration
{
    /// <summary>
    /// Shows a web page in the app; a "local://" URL names a bundled asset.
    /// </summary>
    public class WebViewMenuItem : MenuItemBase
    {
        public WebViewMenuItem(string title, string icon, string url) : base(title, icon) => Url = url;
        public string Url { get; }
    }
}
