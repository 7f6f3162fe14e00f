/*
 * Decorator that adds fixed text after the node's current description, separated by a space.
 */
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;

namespace AppCoreUI.Droid.Accessibility {

    /// <summary>
    /// The Append Decorator will appends the given text after the existing talkback text
    /// </summary>
    public class AppendDecorator : AccessibilityDecorator {
        readonly string _text;

        public AppendDecorator(string text, IAccessibilityDecorator decorator = null) : base(decorator) {
            this._text = text;
        }

        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            // A blank description still gets the separator, so the result begins with a space.
            info.ContentDescription = info.ContentDescription + " " + _text;
        }
    }
}
