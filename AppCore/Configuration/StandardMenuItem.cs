using System;

namespace AppCore.Configuration
{
    /// <summary>
    /// Opens the given view model.
    /// </summary>
    public class StandardMenuItem : MenuItemBase
    {
        public StandardMenuItem(string title, string icon, Type viewModelType) : base(title, icon) => ViewModelType = viewModelType;
        public Type ViewModelType { get; }
    }
}
