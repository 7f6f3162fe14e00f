using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;

namespace AppCoreUI.Droid.Accessibility
{
    /// <summary>
    /// Decorates a view with the granular Accessibility type per the platform's specifications.
    /// </summary>
    public class ApplyTypeDecorator : AccessibilityDecorator
    {
        private string _javaTypeName;

        public ApplyTypeDecorator(string javaTypeName, IAccessibilityDecorator decorator = null): base(decorator)
        {
            _javaTypeName = javaTypeName;
        }

        /// <summary>
        /// Overrides the reported class name so accessibility services announce the chosen widget
        /// type.
        /// </summary>
        protected override void OnInitializeAccessibilityNodeInfo(Android.Views.View host, AccessibilityNodeInfo info)
        {
            info.ClassName = _javaTypeName;
        }
    }
}
