/*
 * Accessibility delegate that composes a spoken description when a view's node info is built. For
 * a plain view the text comes from the view itself. For a view group it comes from the group and
 * all its visible, non-focusable descendants, joined with commas. The optional decorator chain
 * runs last, so decorators see and can amend the composed description.
 */
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using System.Text;

namespace AppCoreUI.Droid.Accessibility {

    /// <summary>
    /// The Accessibility delegate binds an action to the view directly when the view is initialized for Accessibility
    /// </summary>
    public class ViewAccessibilityDelegate : View.AccessibilityDelegate {
        private IAccessibilityDecorator _decorator;

        public ViewAccessibilityDelegate(IAccessibilityDecorator typeDecorator = null) {
            this._decorator = typeDecorator;
        }

        public override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            base.OnInitializeAccessibilityNodeInfo(host, info);

            var description = new StringBuilder();

            // Special check for ViewGroup content descriptions
            if (host is ViewGroup viewGroup) {
                // For groups the existing node description is not checked first, so any non-empty
                // composed text overwrites it.
                BuildContentDescription(viewGroup, description);
            } else if (string.IsNullOrWhiteSpace(info.ContentDescription)) {
                GetContentDescription(host, description);
            }

            // Build accessibility content descriptions from all child views
            // If it contains any information set it to the element on the node
            if (description.Length > 0) {
                // Empty text leaves the node's description as the framework set it.
                info.ContentDescription = description.ToString();
            }

            // Apply any decorators the element has
            if (_decorator != null) {
                _decorator.InitializeAccessibilityNodeInfo(host, info);
            }
        }

        private void BuildContentDescription(ViewGroup viewGroup, StringBuilder description) {
            // If this view group hides its descendants from accessibility
            // Do not add its content description
            if (viewGroup.ImportantForAccessibility == ImportantForAccessibility.NoHideDescendants) {
                // This also applies to the host group, whose description then stays as it is.
                return;
            }

            // Add the container view's content description first
            if (!string.IsNullOrWhiteSpace(viewGroup.ContentDescription)) {
                AppendText(description, viewGroup.ContentDescription);
            }

            // Now add each child item's content description too
            var childCount = viewGroup.ChildCount;
            // Children are added in child order and nested groups are recursed. A card described
            // "Burger" that holds a text "$5" and a nested group with a hint-only field "Qty"
            // reads "Burger, $5, Qty".
            for (int i = 0; i < childCount; i++) {
                var child = viewGroup.GetChildAt(i);

                // If its a nested ViewGroup deep scan the child
                if (child is ViewGroup childViewGroup && childViewGroup.Visibility == ViewStates.Visible) {
                    // Only visible nested groups are entered; a hidden one falls to the check below,
                    // which skips it with its children.
                    BuildContentDescription(childViewGroup, description);
                } else {
                    GetContentDescription(child, description);
                }
            }
        }

        private void GetContentDescription(View view, StringBuilder description) {
            // Skip this item if its hidden or not for accessibility
            if (view.Visibility == ViewStates.Gone || view.Visibility == ViewStates.Invisible ||
                view.ImportantForAccessibility == ImportantForAccessibility.No ||
                view.ImportantForAccessibility == ImportantForAccessibility.NoHideDescendants ||
                view.Focusable) {
                // Focusable views are skipped along with hidden and excluded ones, so they add
                // nothing to the parent's text.
                return;
            }


            // If it has a content description, add that to the description
            if (!string.IsNullOrWhiteSpace(view.ContentDescription)) {
                AppendText(description, view.ContentDescription);
            } else if (view is TextView textView) {
                // If we can interpret this as a TextView, see if there is some text we
                // can add.
                if (!string.IsNullOrWhiteSpace(textView.Text)) {
                    // Text wins over hint, and a hint is read only when the text is blank.
                    AppendText(description, textView.Text);
                } else if (!string.IsNullOrWhiteSpace(textView.Hint)) {
                    AppendText(description, textView.Hint);
                }
            }
        }

        private void AppendText(StringBuilder text, string appendText) {
            if (string.IsNullOrWhiteSpace(appendText))
                return;

            // Items after the first are preceded by a comma and a space; blank text is never
            // appended.
            if (text.Length > 0) {
                text.Append(", " + appendText);
            } else {
                text.Append(appendText);
            }
        }
    }
}
