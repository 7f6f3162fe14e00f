/*
 * Decorator that puts its Text, followed by a space, in front of a node's spoken text.
 */
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;

namespace AppCoreUI.Droid.Accessibility {

    /// <summary>
    /// The Prepend Decorator will put the given text before the existing talkback text
    /// </summary>
    public class PrependDecorator : AccessibilityDecorator {

        public PrependDecorator(string text, IAccessibilityDecorator decorator = null) : base(decorator) {
            Text = text;
        }

        /// <summary>
        /// Settable so that subclasses can rebuild it just before calling this decorator's node
        /// update.
        /// </summary>
        public string Text { get; set; }

        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            // If the host is an EditText - this is part of their InfoText instead
            if (host is EditText editText) {
                // For edit fields the node's text is prefixed and the content description is left
                // unchanged.
                info.Text = Text + " " + info.Text;
                return;
            }

            // Otherwise prepend it to the content description.
            info.ContentDescription = Text + " " + info.ContentDescription;
        }
    }
}
