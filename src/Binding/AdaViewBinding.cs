/*
 * Target binding that, whenever a value arrives, ignores it and gives the view a new
 * ViewAccessibilityDelegate built with null.
 */
using Android.Views;
using AppCoreUI.Droid.Accessibility;
using MvvmCross.Binding.Droid.Target;
using Object = Java.Lang.Object;

namespace AppCoreUI.Droid.Binding
{
    public class AdaViewBinding : MvxAndroidTargetBinding
    {
        private View View => Target as View;

        public AdaViewBinding(View view) : base(view)
        {
        }

        public override System.Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            View.SetAccessibilityDelegate(new ViewAccessibilityDelegate(null));
        }
    }
}
