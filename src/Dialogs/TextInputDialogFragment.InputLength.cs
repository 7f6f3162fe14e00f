using Android.Text;

namespace AppCoreUI.Droid.Dialogs
{
    public partial class TextInputDialogFragment
    {
        /// <summary>
        /// Applies MaxInputLength to the input field once it exists; NoMaxLength (or 0) removes the limit.
        /// </summary>
        private void UpdateMaxInputLength()
        {
            if (_input == null)
            {
                return;
            }

            _input.SetFilters(MaxInputLength > 0
                ? new IInputFilter[] { new InputFilterLengthFilter(MaxInputLength) }
                : new IInputFilter[0]);
        }
    }
}
