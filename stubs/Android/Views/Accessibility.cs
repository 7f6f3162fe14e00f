// Stand-in for Mono.Android's Android.Views.Accessibility and Android.Views.InputMethods: accessibility is off (node infos still built), the soft keyboard is a shown/hidden flag.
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
        Focus = 1,
        ClearFocus = 2,
        Select = 4,
        ClearSelection = 8,
        Click = 16,
        LongClick = 32,
        AccessibilityFocus = 64,
        ClearAccessibilityFocus = 128,
        NextAtMovementGranularity = 256,
        PreviousAtMovementGranularity = 512,
        NextHtmlElement = 1024,
        PreviousHtmlElement = 2048,
        ScrollForward = 4096,
        ScrollBackward = 8192,
        Copy = 16384,
        Paste = 32768,
        Cut = 65536,
        SetSelection = 131072,
        Expand = 262144,
        Collapse = 524288,
        Dismiss = 1048576,
        SetText = 2097152,
    }

    [Flags]
    public enum EventTypes
    {
        ViewClicked = 1,
        ViewLongClicked = 2,
        ViewSelected = 4,
        ViewFocused = 8,
        ViewTextChanged = 16,
        WindowStateChanged = 32,
        NotificationStateChanged = 64,
        ViewHoverEnter = 128,
        ViewHoverExit = 256,
        TouchExplorationGestureStart = 512,
        TouchExplorationGestureEnd = 1024,
        WindowContentChanged = 2048,
        ViewScrolled = 4096,
        ViewTextSelectionChanged = 8192,
        Announcement = 16384,
        ViewAccessibilityFocused = 32768,
        ViewAccessibilityFocusCleared = 65536,
        AllMask = -1,
    }

    public sealed class AccessibilityEvent : Java.Lang.Object
    {
        private AccessibilityEvent()
        {
        }

        public EventTypes EventType { get; set; }

        public IList<ICharSequence> Text { get; } = new List<ICharSequence>();

        public string ClassName { get; set; }

        public string PackageName { get; set; }

        public string ContentDescription { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Checked { get; set; }

        public static AccessibilityEvent Obtain() => new AccessibilityEvent();

        public static AccessibilityEvent Obtain(EventTypes eventType) => new AccessibilityEvent { EventType = eventType };

        public void Recycle()
        {
        }
    }

    /// <summary>The accessibility service state: off (no screen reader) in the stand-in.</summary>
    public sealed class AccessibilityManager : Java.Lang.Object
    {
        public bool IsEnabled => false;

        public bool IsTouchExplorationEnabled => false;

        public void SendAccessibilityEvent(AccessibilityEvent e)
        {
            if (!IsEnabled)
            {
                throw new IllegalStateException("Accessibility off. Did you forget to check that?");
            }
        }

        public void Interrupt()
        {
        }

        public bool AddAccessibilityStateChangeListener(IAccessibilityStateChangeListener listener) => true;

        public bool RemoveAccessibilityStateChangeListener(IAccessibilityStateChangeListener listener) => true;

        public interface IAccessibilityStateChangeListener : IJavaObject
        {
            void OnAccessibilityStateChanged(bool enabled);
        }
    }

    /// <summary>What an accessibility service would learn about a view.</summary>
    public class AccessibilityNodeInfo : Java.Lang.Object
    {
        private readonly List<AccessibilityAction> _actions = new List<AccessibilityAction>();

        private AccessibilityNodeInfo()
        {
        }

        public View Source { get; private set; }
        public string ClassName { get; set; }
        public string ContentDescription { get; set; }
        public string Text { get; set; }
        public string HintText { get; set; }
        public bool Checkable { get; set; }
        public bool Checked { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool Focused { get; set; }
        public bool Selected { get; set; }
        public bool VisibleToUser { get; set; }
        public bool Heading { get; set; }
        public bool ScreenReaderFocusable { get; set; }
        public string PaneTitle { get; set; }
        public Action Actions { get; private set; }
        public IList<AccessibilityAction> ActionList => _actions;

        public static AccessibilityNodeInfo Obtain() => new AccessibilityNodeInfo();

        public static AccessibilityNodeInfo Obtain(View source) => new AccessibilityNodeInfo { Source = source };

        public void AddAction(Action action)
        {
            Actions |= action;
            _actions.Add(new AccessibilityAction((int)action, null));
        }

        public void AddAction(AccessibilityAction action)
        {
            Actions |= (Action)action.Id;
            _actions.Add(action);
        }

        public bool RemoveAction(AccessibilityAction action)
        {
            Actions &= ~(Action)action.Id;
            return _actions.RemoveAll(a => a.Id == action.Id) > 0;
        }

        public void Recycle()
        {
        }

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

            public static AccessibilityAction ActionLongClick { get; } = new AccessibilityAction((int)Action.LongClick, null);

            public static AccessibilityAction ActionFocus { get; } = new AccessibilityAction((int)Action.Focus, null);

            public static AccessibilityAction ActionAccessibilityFocus { get; } = new AccessibilityAction((int)Action.AccessibilityFocus, null);
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    [Flags]
    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
        ImeMaskAction = 255,
        ImeFlagNoExtractUi = 268435456,
        ImeFlagNoFullscreen = 33554432,
    }

    /// <summary>The soft keyboard: a shown/hidden flag (stand-in: IsSoftInputShown for printing).</summary>
    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool IsSoftInputShown { get; private set; }

        public bool IsActive => true;

        public bool IsAcceptingText => IsSoftInputShown;

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var was = IsSoftInputShown;
            IsSoftInputShown = false;
            return was;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            IsSoftInputShown = true;
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsSoftInputShown = !IsSoftInputShown;

        public void RestartInput(View view)
        {
        }

        public bool IsActiveView(View view) => view?.IsFocused ?? false;
    }
}

namespace Android.AccessibilityServices
{
    public class AccessibilityServiceInfo : Java.Lang.Object
    {
    }
}

namespace Android.Accessibilityservice
{
    /// <summary>Placeholder: the app imports this namespace (spelled so) without using a type from it.</summary>
    public static class NamespacePlaceholder
    {
    }
}
