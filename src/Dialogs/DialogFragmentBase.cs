/*
 * Turns clicks on a support AlertDialog's positive, negative and neutral buttons, and
 * cancellation, into one DialogButtonClicked event. It then dismisses the dialog unless
 * AutoDismissOnButtonClick has been cleared. Button listeners are attached in OnStart and detached
 * in OnStop, while the dialog is on screen and GetButton can find the buttons. Cancelling is
 * reported as a Negative click, and both Show overloads do nothing while the dialog is already
 * showing. Subclasses keep their settings in Arguments, which the constructor creates empty.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using Java.Security;

namespace AppCoreUI.Droid.Dialogs
{
    public abstract class DialogFragmentBase : DialogFragment
    {
        protected DialogFragmentBase()
        {
            AutoDismissOnButtonClick = true;

            // Created here so that subclass property setters can write into Arguments from their
            // own constructors.
            Arguments = new Bundle();
        }

        public event EventHandler<ButtonClickEventArgs> DialogButtonClicked;
        public event EventHandler DialogDismissed;

        public bool AutoDismissOnButtonClick { get; set; }

        public override void OnStart()
        {
            base.OnStart();
            RegisterButtonClickEvents();
        }

        public override void OnStop()
        {
            // Detaching before base.OnStop keeps a later OnStart from attaching the same handler
            // to a button a second time.
            UnregisterButtonClickEvents();

            base.OnStop();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            // A back press or an outside tap therefore reaches listeners as the Negative button.
            RaiseDialogButtonClickedEvent(new ButtonClickEventArgs(DialogButtonType.Negative));

            base.OnCancel(dialog);
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            DialogDismissed?.Invoke(this, EventArgs.Empty);
        }

        public override void Show(FragmentManager manager, string tag)
        {
            if ((Dialog != null) && Dialog.IsShowing)
            {
                return;
            }

            base.Show(manager, tag);
        }

        public override int Show(FragmentTransaction transaction, string tag)
        {
            if ((Dialog != null) && Dialog.IsShowing)
            {
                // Returns -1 in place of a back-stack id when nothing is committed.
                return -1;
            }
            return base.Show(transaction, tag);
        }

        protected void SetButtonText(string buttonText, DialogButtonType buttonType)
        {
            // Does nothing before the dialog exists. Text set earlier only appears if the subclass
            // reads its stored value when it builds the dialog.
            var button = (Dialog as Android.Support.V7.App.AlertDialog)?.GetButton((int)buttonType);
            if (button != null)
            {
                button.Text = buttonText;
            }
        }     

        private void RegisterButtonClickEvents()
        {
            var dlg = Dialog as Android.Support.V7.App.AlertDialog;
            if (dlg == null) return;

            // The enum value is passed as the button id; a dialog without that button yields null,
            // and that button is skipped.
            var posBtn = dlg.GetButton((int)DialogButtonType.Positive);
            if (posBtn != null)
            {
                posBtn.Click += OnPositiveButtonClick;
            }

            var negBtn = dlg.GetButton((int)DialogButtonType.Negative);
            if (negBtn != null)
            {
                negBtn.Click += OnNegativeButtonClick;
            }

            var neutralBtn = dlg.GetButton((int)DialogButtonType.Neutral);
            if (neutralBtn != null)
            {
                neutralBtn.Click += OnNeutralButtonClick;
            }
        }

        private void UnregisterButtonClickEvents()
        {
            var dlg = Dialog as Android.Support.V7.App.AlertDialog;
            if (dlg == null) return;

            var posBtn = dlg.GetButton((int)DialogButtonType.Positive);
            if (posBtn != null)
            {
                posBtn.Click -= OnPositiveButtonClick;
            }

            var negBtn = dlg.GetButton((int)DialogButtonType.Negative);
            if (negBtn != null)
            {
                negBtn.Click -= OnNegativeButtonClick;
            }

            var neutralBtn = dlg.GetButton((int)DialogButtonType.Neutral);
            if (neutralBtn != null)
            {
                neutralBtn.Click -= OnNeutralButtonClick;
            }
        }

        /// <summary>
        /// args defaults to null so subclasses can call these methods directly as well as use them
        /// as Click handlers.
        /// </summary>
        protected void OnPositiveButtonClick(object sender, EventArgs args = null)
        {
            RaiseDialogButtonClickedEvent(new ButtonClickEventArgs(DialogButtonType.Positive));
        }

        protected void OnNegativeButtonClick(object sender, EventArgs args = null)
        {
            RaiseDialogButtonClickedEvent(new ButtonClickEventArgs(DialogButtonType.Negative));
        }

        protected void OnNeutralButtonClick(object sender, EventArgs args = null)
        {
            RaiseDialogButtonClickedEvent(new ButtonClickEventArgs(DialogButtonType.Neutral));
        }

        private void RaiseDialogButtonClickedEvent(ButtonClickEventArgs args)
        {
            // Listeners run before dismissal; DismissAllowingStateLoss still works after the
            // activity has saved its state.
            DialogButtonClicked?.Invoke(this, args);
            if (AutoDismissOnButtonClick)
            {
                DismissAllowingStateLoss();
            }
        }

        public class ButtonClickEventArgs : EventArgs
        {
            public ButtonClickEventArgs(DialogButtonType button)
            {
                this.Button = button;
            }

            public DialogButtonType Button { get; private set; }
        }        
    }
}
