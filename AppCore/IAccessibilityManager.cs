using System;

namespace AppCore
{
    /// <summary>
    /// The platform's screen-reader state and announcements, and the focus setter.
    /// </summary>
    public interface IAccessibilityManager : IDisposable
    {
        IAdaFocusSetter FocusSetter { get; }
        bool IsTouchExploreEnabled { get; }
        void Announcement(string message, int milliseconds = 100);
    }
}
