/*
 * Decorator for tab buttons: the selected tab gets only an accessibility-focus action, and the
 * others get a click action with a localized label. The button type is then applied through the
 * base.
 */
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using Java.Lang;
using MvvmCross.Localization;
using MvvmCross.Platform;

namespace AppCoreUI.Droid.Accessibility {
    /// <summary>
    /// The TabButtonTypeDecorator helps ensure that the Clickability works correctly as defined by the custom ADA Tab PageControl
    /// </summary>
    public class TabButtonTypeDecorator : ApplyTypeDecorator {
        Java.Lang.String _clickAction;

        public TabButtonTypeDecorator(IAccessibilityDecorator decorator = null) : base(JavaWidgetClassNames.Button, decorator) {
            // The click label is looked up once, when the decorator is built, from the language
            // binder.
            _clickAction = new Java.Lang.String(Mvx.Resolve<IMvxLanguageBinder>().GetText("Android_ADA_TabButtonTypeDecorator_ClickAction"));
        }

        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            // Allow clicking on all other items besides the current selection
            if (info.Selected) {
                // No click action is added for the current tab.
                info.AddAction(Android.Views.Accessibility.Action.AccessibilityFocus);
            } else {
                info.AddAction(new AccessibilityNodeInfo.AccessibilityAction((int)Android.Views.Accessibility.Action.Click, _clickAction));
            }

            base.OnInitializeAccessibilityNodeInfo(host, info);
        }
    }
}
