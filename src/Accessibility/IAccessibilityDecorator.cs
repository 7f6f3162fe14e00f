using Android.Views;
using Android.Views.Accessibility;

namespace AppCoreUI.Droid.Accessibility
{
    /// <summary>
    /// Applies accessibility rules for a particular element.
    /// </summary>
    public interface IAccessibilityDecorator
    {
        /// <summary>
        /// Initializes the accessibility node informatoin.
        /// </summary>
        /// <param name="host">Host view.</param>
        /// <param name="info">Info.</param>
        void InitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info);
    }
}
