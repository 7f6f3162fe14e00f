/*
 * Target binding whose bound value is ignored: every update gives the target view a new
 * accessibility delegate wrapping a ListButtonTypeDecorator created with null.
 */
using System;
using Android.Views;
using AppCoreUI.Droid.Accessibility;
using MvvmCross.Binding.Droid.Target;
using Object = Java.Lang.Object;


namespace AppCoreUI.Droid.Binding
{
    public class AdaListButtonBinding : MvxAndroidTargetBinding
    {
        private View View => Target as View;

        public AdaListButtonBinding(View view) : base(view)
        {
        }

        public override System.Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            View.SetAccessibilityDelegate(new ViewAccessibilityDelegate(new ListButtonTypeDecorator(null)));
        }
    }
}
