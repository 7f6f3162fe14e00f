using Android.Text;
using Android.Text.Method;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding
{
    /// <summary>
    /// Takes the maximum length as a string and applies it as the only input filter.
    /// </summary>
    public class EditTextMaxLengthBinding : MvxTextViewTextTargetBinding
    {
        public EditTextMaxLengthBinding(EditText editText) : base(editText)
        {
        }
        private EditText View => (EditText)Target;
        // The length only flows to the view; typed text must not be written back to it.
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        protected override void SetValueImpl(object target, object toSet)
        {
            // Text that does not parse, including null, leaves the existing filters in place.
            if (int.TryParse(toSet as string, out int result))
            {
                // This replaces every filter already set on the view, not just an earlier length
                // filter.
                View.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(result) });
            }
        }
    }
}
