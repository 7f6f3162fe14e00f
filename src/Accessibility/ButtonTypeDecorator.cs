/*
 * Decorator that marks enabled hosts as clickable and then hands the button widget class name to
 * its type-applying base.
 */
using Android.Accessibilityservice;
using Android.Views;
using Android.Views.Accessibility;
using AppCore.UiCore.Accessibility;

namespace AppCoreUI.Droid.Accessibility {
    /// <summary>
    /// Applies information from the iOS equivalent class (UIAccessibilityTraits) to an Android Button
    /// Type - Button. Clickable AND additionally will inform the user if the item is disabled
    /// </summary>
    public class ButtonTypeDecorator : ApplyTypeDecorator {
        public ButtonTypeDecorator(IAccessibilityDecorator decorator = null) : base(JavaWidgetClassNames.Button, decorator) {
        }

        /// <summary>
        /// The OR only turns clickable on: an enabled host becomes clickable, while a disabled one
        /// keeps whatever clickable value the node already had.
        /// </summary>
        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            // If this button is enabled, indicate to Android it is clickable
            info.Clickable |= host.Enabled;

            // Call the base decorator to set the type, this would override the clickable setting if above code exists,
            // so apply the type after messing with clickable.
            base.OnInitializeAccessibilityNodeInfo(host, info);
        }
    }
}
