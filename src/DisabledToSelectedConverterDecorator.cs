/*
 * Decorator that turns a disabled node into an enabled, selected one.
 */
using Android.Views;
using Android.Views.Accessibility;
using AppCoreUI.Droid.Accessibility;

namespace AppCoreUI.Droid {

    /// <summary>
    /// Reports a disabled control as selected, while keeping it enabled for accessibility
    /// </summary>
    public class DisabledToSelectedConverterDecorator : AccessibilityDecorator {
        public DisabledToSelectedConverterDecorator(IAccessibilityDecorator decorator = null) : base(decorator) {
        }

        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            // Enabled must be read before it is overwritten. An enabled node ends up with Selected
            // false, which clears any earlier selected flag.
            info.Selected = !info.Enabled;
            info.Enabled = true;
        }
    }
}
