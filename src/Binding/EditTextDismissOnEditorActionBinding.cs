/*
 * One-way binding that takes a bool from the view model and, when it is true, hides the soft
 * keyboard after an editor action on the bound EditText. The constructor subscribes to
 * EditorAction, SetValueImpl stores the latest bound value in _dismissOnAction, and Dispose
 * removes the handler.
 */
using System;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Binding.Droid.Target;
using Android.Views.InputMethods;

namespace AppCoreUI.Droid.Binding
{
	public class EditTextDismissOnEditorActionBinding : MvxAndroidTargetBinding
	{
		private EditText View => (EditText) Target;

		public EditTextDismissOnEditorActionBinding(EditText editText) : base(editText)
		{
			editText.EditorAction += OnEditorAction;
		}

		private void OnEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
		{
			// A key press can raise this for both key down and key up, so only the up event goes
			// on and the keyboard is hidden once. An action that carries no key event also goes
			// on.
			if (editorActionEventArgs.Event != null && editorActionEventArgs.Event.Action != KeyEventActions.Up)
			{
				return;
			}

			if (!_dismissOnAction)
			{
				return;
			}

			var imm = (InputMethodManager) View.Context.GetSystemService(Android.Content.Context.InputMethodService);
			imm.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
		public override Type TargetType => typeof(bool);

		protected override void Dispose(bool isDisposing)
		{
            // The handler is removed only on explicit disposal, and only while the target view
            // still exists.
            if (isDisposing && View != null)
			{
				View.EditorAction -= OnEditorAction;
			}

			base.Dispose(isDisposing);
		}

		private bool _dismissOnAction;

		protected override void SetValueImpl(object target, object value)
		{
			_dismissOnAction = (bool)value;
		}
	}
}
