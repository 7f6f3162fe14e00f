/*
 * Decorator that always marks the node checkable and reports the checked state fixed when the
 * decorator was created.
 */
using Android.Views;
using Android.Views.Accessibility;

namespace AppCoreUI.Droid.Accessibility {

    /// <summary>
    /// The Checked Decorator will indicate a checkable state for a given control
    /// </summary>
    public class CheckedDecorator : AccessibilityDecorator {
        /// <summary>
        /// Read-only, so a changed state needs a new decorator.
        /// </summary>
        readonly bool _isChecked;

        public CheckedDecorator(bool isChecked, IAccessibilityDecorator decorator = null) : base(decorator) {
            _isChecked = isChecked;
        }

        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            info.Checkable = true;
            info.Checked = _isChecked;
        }
    }
}
