/*
 * Implements IDialogInputService with dialog fragments shown on the current AppCompat top
 * activity, returning tasks that complete when the user presses a button. Each public method
 * passes a factory to ShowDialogAsync, which posts to the UI thread, builds the fragment and shows
 * it under a fixed tag. Each factory reuses a fragment already registered under that tag or
 * creates one, copies the parameters into it and makes it non-cancelable so that only buttons end
 * it. It then attaches a handler that removes itself and sets the task result.
 */
using Android.Support.V4.App;
using Android.Text;

using AppCore;
using AppCore.Services;

using MvvmCross.Platform.Droid.Platform;

using System;
using System.Threading.Tasks;

using DialogButtonType = Android.Content.DialogButtonType;
using DroidApp = Android.App.Application;

namespace AppCoreUI.Droid.Dialogs
{
    public class DialogInputService : IDialogInputService
    {
        /// <summary>
        /// Tags name each dialog kind in the fragment manager, so the factories can find and reuse
        /// a fragment of the same kind that is already there.
        /// </summary>
        private const string TextInputDialogTag = "TextInputDialog";
        private const string ChoiceDialogTag = "ChoiceDialog";
        private const string ChoiceListDialogTag = "ChoiceListDialog";
        private const string DateTimeDialogTag = "DateTimeDialog";

        private readonly IMvxAndroidCurrentTopActivity _activity;

        public DialogInputService(IMvxAndroidCurrentTopActivity activity)
        {
            _activity = activity;
        }

        /// <summary>
        /// Null when there is no top activity or it is not an AppCompatActivity. The property is
        /// evaluated on each use, so it follows whichever activity is on top at that moment.
        /// </summary>
        private FragmentManager FragmentManager => (_activity?.Activity as Android.Support.V7.App.AppCompatActivity)?.SupportFragmentManager;

        public Task<string> GetStringAsync(InputDialogParameters parameters, Func<string, bool> validateHandler = null)
        {
            // wrap the delegate in ShowDialogAsync<T> to provide common tasks before and after showing the control specific dialogs
            return ShowDialogAsync<string>(TextInputDialogTag, tcs => GetInputDialog(parameters, validateHandler, tcs));
        }

        public Task<ButtonType> GetChoiceAsync(DialogParameters parameters)
        {
            // wrap the delegate in ShowDialogAsync<T> to provide common tasks before and after showing the control specific dialogs
            return ShowDialogAsync<ButtonType>(ChoiceDialogTag, tcs => GetChoiceDialog(parameters, tcs));
        }

        public Task<int?> GetChoiceListAsync(ChoiceListDialogParameters parameters)
        {
            // wrap the delegate in ShowDialogAsync<T> to provide common tasks before and after showing the control specific dialogs
            return ShowDialogAsync<int?>(ChoiceListDialogTag, tcs => GetChoiceListDialog(parameters, tcs));
        }

        public Task<DateTime?> GetDateTimeAsync(DateTimeDialogParameters parameters)
        {
            // wrap the delegate in ShowDialogAsync<T> to provide common tasks before and after showing the control specific dialogs
            return ShowDialogAsync<DateTime?>(DateTimeDialogTag, tcs => GetDateTimeDialog(parameters, tcs));
        }

        private Task<T> ShowDialogAsync<T>(string tag, Func<TaskCompletionSource<T>,DialogFragmentBase> getDialog)
        {
            var tcs = new TaskCompletionSource<T>();
            
            // Fragment work is posted to the application's synchronization context, so it runs on
            // the main thread whatever thread the caller uses. The task is returned at once and
            // completed later by the fragment's button handler.
            DroidApp.SynchronizationContext.Post(ignored =>
            {
                // With no AppCompat top activity (e.g. the app in the background) the dialog is
                // never shown and the returned task never completes.
                if (FragmentManager == null)
                {
                    return;
                }

                // The factory receives the same completion source whose task was returned, so its
                // button handler can set the result.
                var dialog = getDialog(tcs);
                dialog.Show(FragmentManager, tag);
            }, null);

            return tcs.Task;
        }

        private TextInputDialogFragment GetInputDialog(InputDialogParameters parameters, Func<string, bool> validateHandler, TaskCompletionSource<string> tcs)
        {
            TextInputDialogFragment fragment = FragmentManager.FindFragmentByTag(TextInputDialogTag) as TextInputDialogFragment;
            if (fragment == null)
            {
                fragment = new TextInputDialogFragment();
            }

            fragment.Title = parameters.Title;
            fragment.Message = parameters.Message;
            fragment.PositiveButtonText = parameters.PositiveButton;
            fragment.NegativeButtonText = parameters.NegativeButton;
            fragment.NeutralButtonText = parameters.NeutralButton;
            fragment.InputHint = parameters.Hint;
            fragment.InputText = parameters.InitialInput;
            // A null MaxLength maps to NoMaxLength.
            fragment.MaxInputLength = parameters.MaxLength != null
                ? parameters.MaxLength.Value
                : TextInputDialogFragment.NoMaxLength;
            fragment.TextInputType = ConvertToInputTypes(parameters.Type);
            fragment.Cancelable = false;
            // With a validator, auto-dismiss is off so a rejected entry leaves the dialog open;
            // the handler then dismisses it itself after the entry is accepted.
            fragment.AutoDismissOnButtonClick = validateHandler == null;

            EventHandler<DialogFragmentBase.ButtonClickEventArgs> buttonClickHandler = null;

            buttonClickHandler = (sender, args) =>
            {
                // A Positive click whose text fails validation returns early. The handler stays
                // attached and the task stays pending, so the user can correct the text and press
                // again.
                if (args.Button == DialogButtonType.Positive && validateHandler != null && !validateHandler(fragment.InputText))
                {
                    return;
                }

                // The handler is detached before the result is set, so a later click cannot call
                // SetResult a second time, which would throw.
                fragment.DialogButtonClicked -= buttonClickHandler;

                if (!fragment.AutoDismissOnButtonClick)
                { 
                    fragment.Dismiss();
                }

                // Only Positive returns the entered text; Negative or Neutral complete the task
                // with null.
                tcs.SetResult(args.Button == DialogButtonType.Positive ? fragment.InputText : null);
            };

            fragment.DialogButtonClicked += buttonClickHandler;
            
            return fragment;
        }

        private ConfirmDialogFragment GetChoiceDialog(DialogParameters parameters, TaskCompletionSource<ButtonType> tcs)
        {
            ConfirmDialogFragment fragment = FragmentManager.FindFragmentByTag(ChoiceDialogTag) as ConfirmDialogFragment;
            if (fragment == null)
            {
                fragment = new ConfirmDialogFragment();
            }

            fragment.Title = parameters.Title;
            fragment.Message = parameters.Message;
            fragment.YesButton = parameters.PositiveButton;
            fragment.CancelButton = parameters.NegativeButton;
            fragment.NeutralButton = parameters.NeutralButton;
            fragment.Cancelable = false;

            EventHandler<DialogFragmentBase.ButtonClickEventArgs> buttonClickHandler = null;

            buttonClickHandler = (sender, args) =>
            {
                fragment.DialogButtonClicked -= buttonClickHandler;
                // Positive and Neutral map directly, and every other button becomes Negative.
                tcs.SetResult(ConvertToButtonType(args.Button));
            };

            fragment.DialogButtonClicked += buttonClickHandler;
            
            return fragment;
        }

        private ChoiceListDialogFragment GetChoiceListDialog(ChoiceListDialogParameters parameters, TaskCompletionSource<int?> tcs)
        {
            ChoiceListDialogFragment fragment = FragmentManager.FindFragmentByTag(ChoiceListDialogTag) as ChoiceListDialogFragment;
            if (fragment == null)
            {
                fragment = new ChoiceListDialogFragment();
            }

            fragment.Title = parameters.Title;
            // The cancel button text comes from the NeutralButton parameter.
            fragment.CancelButton = parameters.NeutralButton;
            fragment.Choices = parameters.Choices;
            fragment.Cancelable = false;

            // When no index is given, the fragment keeps any index already in its Arguments, or
            // reports NoSelection.
            if (parameters.SelectedIndex != null)
            {
                fragment.SelectedIndex = parameters.SelectedIndex.Value;
            }

            EventHandler<DialogFragmentBase.ButtonClickEventArgs> buttonClickHandler = null;

            buttonClickHandler = (sender, args) =>
            {
                fragment.DialogButtonClicked -= buttonClickHandler;

                // Item taps report Positive through ChoiceSelected without closing the dialog, so
                // it is dismissed here.
                if (args.Button == DialogButtonType.Positive)
                {
                    fragment.Dismiss();
                }

                // Only Positive yields the choice; Cancel, and NoSelection (-1), become null, so
                // callers get null when nothing is chosen.
                int? result = args.Button == DialogButtonType.Positive && fragment.SelectedIndex != ChoiceListDialogFragment.NoSelection
                    ? (int?)fragment.SelectedIndex
                    : null;

                tcs.SetResult(result);
            };

            fragment.DialogButtonClicked += buttonClickHandler;

            return fragment;
        }

        private DateTimeDialogFragment GetDateTimeDialog(DateTimeDialogParameters parameters, TaskCompletionSource<DateTime?> tcs)
        {
            DateTimeDialogFragment fragment = FragmentManager.FindFragmentByTag(DateTimeDialogTag) as DateTimeDialogFragment;
            if (fragment == null)
            {
                fragment = new DateTimeDialogFragment();
            }

            fragment.Title = parameters.Title;
            fragment.PositiveButton = parameters.PositiveButton;
            fragment.NegativeButton = parameters.NegativeButton;
            fragment.Cancelable = false;

            // These must happen before setting InitialDate, because the setter could call getters for min and max that must return valid data.

            if (parameters.MinimumDate != null)
            {
                fragment.MinDate = parameters.MinimumDate.Value;
            }

            if (parameters.MaximumDate != null)
            {
                fragment.MaxDate = parameters.MaximumDate.Value;
            }

            // A missing InitialDate becomes the current time, which the setter then clamps to the
            // range and rounds to the grid.
            fragment.InitialDate = parameters.InitialDate != null
                ? parameters.InitialDate.Value
                : DateTime.Now;

            EventHandler<DialogFragmentBase.ButtonClickEventArgs> buttonClickHandler = null;

            buttonClickHandler = (sender, args) =>
            {
                fragment.DialogButtonClicked -= buttonClickHandler;

                // Only Positive reads the pickers; any other button completes the task with null.
                var date = args.Button == DialogButtonType.Positive ? fragment.SelectedDate : (DateTime?)null;

                tcs.SetResult(date);
            };

            fragment.DialogButtonClicked += buttonClickHandler;
            
            return fragment;
        }

        /// <summary>
        /// Number maps to the number class, and Secure maps to the text class with the password
        /// variation. Every other type falls back to plain text.
        /// </summary>
        private InputTypes ConvertToInputTypes(InputType type)
        {
            switch (type)
            {
                case InputType.Number: return InputTypes.ClassNumber;
                case InputType.Secure: return InputTypes.TextVariationPassword | InputTypes.ClassText;
            }

            return InputTypes.ClassText;
        }

        private ButtonType ConvertToButtonType(DialogButtonType type)
        {
            switch (type)
            {
                case DialogButtonType.Positive: return ButtonType.Positive;
                case DialogButtonType.Neutral: return ButtonType.Neutral;
            }

            return ButtonType.Negative;
        }
    }
}
