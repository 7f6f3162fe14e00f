/*
 * Base for chained accessibility decorators: each applies its own change to the node and then
 * hands the node to the decorator it wraps.
 */
using Android.Views;
using Android.Views.Accessibility;

namespace AppCoreUI.Droid.Accessibility {
    /// <summary>
    /// A textual decorator adds information or overrides information for a given Control.
    /// These are not to be used for Visual Elements (images, gradients, visibilities etc)
    /// </summary>
    public abstract class AccessibilityDecorator : IAccessibilityDecorator {
        private IAccessibilityDecorator _decorator;

        protected abstract void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info);

        protected AccessibilityDecorator(IAccessibilityDecorator decorator = null) {
            this._decorator = decorator;
        }

        public void InitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            // Process this decorator
            OnInitializeAccessibilityNodeInfo(host, info);

            // Process any decorators
            if (_decorator != null) {
                // The outer decorator runs first, so an append of "a" wrapping an append of "b"
                // turns "description" into "description a b".
                _decorator.InitializeAccessibilityNodeInfo(host, info);
            }
        }
    }
}
