/*
 * Decorator that sets the node's selected flag from a value held on the decorator.
 */
using Android.Views;
using Android.Views.Accessibility;

namespace AppCoreUI.Droid.Accessibility {

    /// <summary>
    /// The Selected decorator helps add information about the selected state of a given screen.
    /// IE we get this information free for checkboxes, but only it's checked or not
    /// </summary>
    public class SelectedDecorator : AccessibilityDecorator {
        bool _isSelected;

        public SelectedDecorator(bool isSelected, IAccessibilityDecorator decorator = null) : base(decorator) {
            _isSelected = isSelected;
        }

        protected override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfo info) {
            info.Selected = IsSelected;
        }

        /// <summary>
        /// Settable, so one instance can be updated as the selection changes and report the new
        /// value the next time node info is built.
        /// </summary>
        public bool IsSelected {
            get { return _isSelected; }
            set { _isSelected = value; }
        }
    }
}
