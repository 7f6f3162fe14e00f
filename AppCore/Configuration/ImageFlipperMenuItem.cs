using System.Collections.Generic;

namespace AppCore.Configuration
{
    /// <summary>
    /// Shows bundled images one after another under the item's title; handled by the platform's menu, not a view model.
    /// </summary>
    public class ImageFlipperMenuItem : MenuItemBase
    {
        public ImageFlipperMenuItem(string title, string icon, IEnumerable<string> imageFileNames) : base(title, icon) => ImageFileNames = new List<string>(imageFileNames ?? new string[0]);
        public IList<string> ImageFileNames { get; }
        public string Text => Title;
    }
}
