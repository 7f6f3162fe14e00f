/*
 * Decorator that gives a node the button type through its base while forcing it to be
 * non-clickable.
 */
using Android.Views;
using Android.Views.Accessibility;
using Java.Lang;

namespace AppCoreUI.Droid.Accessibility {
    /// <summary>
    /// The ListButtonTypeDecorator will apply button trait and remove any option for clickable.
    /// It is used to inform Talkback how to read a test and that it is not clickable
    /// </summary>
    public class ListButtonTypeDecorator : ApplyTypeDecorator {

        public ListButtonTypeDecorator(IAccessibilityDecorator decorator = null) : base(JavaWidgetClassNames.Button, decorator) {
        }

        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            // Clickable is cleared before the base runs, the same order ButtonTypeDecorator uses
            // for its clickable change.
            info.Clickable = false;

            base.OnInitializeAccessibilityNodeInfo(host, info);
        }
    }
}
