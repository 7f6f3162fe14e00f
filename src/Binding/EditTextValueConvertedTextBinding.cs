/*
 * Sets the EditText's text through the base text binding, then moves the cursor to the end of the
 * new text.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding
{
    public class EditTextValueConvertedTextBinding : MvxTextViewTextTargetBinding
    {
        private EditText View => (EditText)Target;

        public EditTextValueConvertedTextBinding(EditText editText) : base(editText)
        {

        }

        protected override void SetValueImpl(object target, object toSet)
        {
            base.SetValueImpl(target, toSet);
            // Placing the caret at Text.Length means further typing is appended after the
            // converted text.
            View.SetSelection(View.Text.Length);
        }
    }
}
