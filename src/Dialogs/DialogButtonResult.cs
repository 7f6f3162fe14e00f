using Android.App;
using Android.Content;

namespace AppCoreUI.Droid.Dialogs
{
    /// <summary>
    /// The result code a dialog hands its target fragment for its confirming button.
    /// </summary>
    public enum DialogButton
    {
        Ok = Result.Ok
    }

    /// <summary>
    /// The dialog buttons as the button-click events report them; Yes is also the result code of the confirming button.
    /// </summary>
    public static class DialogButtonResult
    {
        public const DialogButtonType Yes = DialogButtonType.Positive;
        public const DialogButtonType Cancel = DialogButtonType.Negative;
    }
}
