/*
 * Android side of the accessibility manager interface. It reads the enabled and touch-exploration
 * state from the system accessibility service and sends spoken announcements. The focus cache
 * members do nothing, and restoring focus always reports true. It owns the focus setter it is
 * given and disposes it with itself.
 */
using Android.Views.Accessibility;
using AppCore;
using MvvmCross.Platform;
using System;

namespace AppCoreUI.Droid.Accessibility {
    public class AndroidAccessibilityManager : IAccessibilityManager {
        private AccessibilityManager _manager;

        public AndroidAccessibilityManager(IAdaFocusSetter focusSetter) {
            FocusSetter = focusSetter;
            _manager = OloApp.AppContext.GetSystemService(Android.Content.Context.AccessibilityService) as AccessibilityManager;
        }

        public IAdaFocusSetter FocusSetter { get; }

        public bool IsEnabled => _manager.IsEnabled;

        public bool IsTouchExploreEnabled => _manager.IsTouchExplorationEnabled;

        public void Announcement(string message, int milliseconds = 100) {
            // Announcements are dropped while accessibility is off.
            if (IsEnabled) {
                var e = AccessibilityEvent.Obtain();
                e.EventType = EventTypes.Announcement;
                e.Text.Add(new Java.Lang.String(message));
                _manager.SendAccessibilityEvent(e);
            }
        }

        public void LayoutChanged() {
        }

        public void RemoveElementInFocusFromCache(string id) {
        }

        public bool RestoreElementInFocus(string id, int milliseconds = 750) {
            return true;
        }

        public void SaveElementInFocus(string id) {
        }

        public void Dispose() {
            FocusSetter?.Dispose();
        }
    }
}
