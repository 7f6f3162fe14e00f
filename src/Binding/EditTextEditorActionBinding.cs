/*
 * Binds an ICommand to an EditText's editor action, such as the keyboard's Done key. The
 * constructor subscribes to EditorAction and Dispose unsubscribes. SetValueImpl only stores the
 * command; the handler runs it and then hides the soft keyboard.
 */
using System;
using System.Windows.Input;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding
{
    public class EditTextEditorActionBinding : MvxAndroidTargetBinding
    {
        private EditText View => (EditText)Target;
        private ICommand _command;

        public EditTextEditorActionBinding(EditText editText) : base(editText)
        {
            editText.EditorAction += OnEditorAction;
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            // When the action comes with a key event, only the key-up event passes, so a down/up
            // pair runs the command once. An action with a null Event passes straight through.
            if (editorActionEventArgs.Event != null && editorActionEventArgs.Event.Action != KeyEventActions.Up)
            {
                return;
            }

            if (_command == null)
            {
                return;
            }

            if (!_command.CanExecute(null))
            {
                return;
            }

            // The keyboard is hidden only after the command has executed. It stays up when the
            // command is missing or cannot execute.
            _command.Execute(null);
            ((InputMethodManager)View.Context.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(ICommand);

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (View != null)
                {
                    View.EditorAction -= OnEditorAction;
                }
            }

            base.Dispose(isDisposing);
        }

        protected override void SetValueImpl(object target, object value)
        {
            _command = value as ICommand;
        }
    }
}
