using System;

namespace AppCore
{
    /// <summary>The platform's screen-reader state and announcements, and the focus setter.</summary>
    public interface IAccessibilityManager : IDisposable
    {
        IAdaFocusSetter FocusSetter { get; }
        bool IsEnabled { get; }
        bool IsTouchExploreEnabled { get; }
        void Announcement(string message, int milliseconds = 100);
        void LayoutChanged();
        void RemoveElementInFocusFromCache(string id);
        bool RestoreElementInFocus(string id, int milliseconds = 750);
        void SaveElementInFocus(string id);
    }
}
