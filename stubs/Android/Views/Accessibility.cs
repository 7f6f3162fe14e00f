// Stand-in for Mono.Android's Android.Views.Accessibility: accessibility is off; node infos are still built.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Java.Lang;
namespace Android.Views.Accessibility
{
    [Flags]
    public enum Action
    {
        Click = 16,
        AccessibilityFocus = 64,
    }
    [Flags]
    public enum EventTypes
    {
        ViewFocused = 8,
        WindowStateChanged = 32,
        Announcement = 16384,
        ViewAccessibilityFocused = 32768,
    }
    public sealed class AccessibilityEvent : Java.Lang.Object
    {
        private AccessibilityEvent() { }
        public EventTypes EventType { get; set; }
        public IList<ICharSequence> Text { get; } = new List<ICharSequence>();
        public string ContentDescription { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public static AccessibilityEvent Obtain() => new AccessibilityEvent();
    }
    public sealed class AccessibilityManager : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at false, unlike Android, where it reflects whether an accessibility service is
        /// turned on.
        /// </summary>
        public bool IsEnabled => false;
        /// <summary>
        /// Also fixed at false here, whatever the device setting.
        /// </summary>
        public bool IsTouchExplorationEnabled => false;
        public void SendAccessibilityEvent(AccessibilityEvent e)
        {
            // Because IsEnabled is always false in this stub, every call throws and no event is
            // ever delivered.
            if (!IsEnabled) { throw new IllegalStateException("Accessibility off. Did you forget to check that?"); }
        }
    }
    public class AccessibilityNodeInfo : Java.Lang.Object
    {
        private readonly List<AccessibilityAction> _actions = new List<AccessibilityAction>();
        public View Source { get; private set; }
        public string ClassName { get; set; }
        public string ContentDescription { get; set; }
        public string Text { get; set; }
        public bool Checkable { get; set; }
        public bool Checked { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool Focused { get; set; }
        public bool Selected { get; set; }
        public bool VisibleToUser { get; set; }
        public Action Actions { get; private set; }
        public IList<AccessibilityAction> ActionList => _actions;
        public void AddAction(Action action)
        {
            Actions |= action;
            _actions.Add(new AccessibilityAction((int)action, null));
        }
        public void AddAction(AccessibilityAction action) => _actions.Add(action);
        public sealed class AccessibilityAction : Java.Lang.Object
        {
            public AccessibilityAction(int actionId, ICharSequence label)
            {
                Id = actionId;
                Label = label?.ToString();
            }
            public int Id { get; }
            public string Label { get; }
            public static AccessibilityAction ActionClick { get; } = new AccessibilityAction((int)Action.Click, null);
        }
    }
}
