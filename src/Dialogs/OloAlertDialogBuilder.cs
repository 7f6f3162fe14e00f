/*
 * Wraps the support AlertDialog.Builder in a fluent builder that applies OloTheme_AlertDialog,
 * skips null or empty values, and inflates its own title and message TextViews. Keeping those
 * views lets callers reach TitleView and MessageView. It also lets SetDialogAdaFocus move
 * accessibility focus to the title, or to the message when there is no title. Each button comes in
 * a Legacy form that takes a click handler and a plain form with no handler. Callers chain
 * setters, call Create or Show, and request focus once the dialog is shown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AppCoreUI.DroidResources;
using Android.Runtime;
using AppCore.Extensions;
using Android.Support.V7.App;
using AppCoreUI.Droid.Extensions;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace AppCoreUI.Droid.Dialogs
{
    public class OloAlertDialogBuilder
    {
        private const int FocusDelayMs = 350;

        private AlertDialog.Builder _builder = null;
        /// <summary>
        /// Kept to get a LayoutInflater for the custom title and message views.
        /// </summary>
        private Activity _activity = null;
        public TextView TitleView { get; private set; }
        public TextView MessageView { get; private set; }

        public OloAlertDialogBuilder(Activity activity)
        {
            _activity = activity;
            _builder = new AlertDialog.Builder(activity, Resource.Style.OloTheme_AlertDialog);
        }

        public void Show()
        {
            // Every call creates a new dialog from the builder's current settings.
            this.Create().Show();
        }

        public AlertDialog Create()
        {
            return _builder.Create();
        }

        public OloAlertDialogBuilder SetView(View view)
        {
            if (view != null)
            {
                _builder.SetView(view);
            }
            return this;
        }

        public OloAlertDialogBuilder SetMessage(string message)
        {
            if (!message.IsNullOrEmpty())
            {
                if (MessageView == null)
                {
                    this.MessageView = LayoutInflater.From(_activity).Inflate(Resource.Layout.DialogMessage, null, false) as TextView;
                    // The message view takes the builder's single content-view slot, so SetView
                    // and SetMessage replace each other and whichever is called last wins.
                    _builder.SetView(this.MessageView);
                }

                // Later calls reuse the inflated view and change only its text.
                this.MessageView.Text = message;
            }
            return this;  
        }

        public OloAlertDialogBuilder SetCancelable(bool cancelable)
        {
            _builder.SetCancelable(cancelable);
            return this;
        }

        public OloAlertDialogBuilder SetTitle(string title)
        {
            if (!title.IsNullOrEmpty())
            {
                if (this.TitleView == null)
                {
                    this.TitleView = LayoutInflater.From(_activity).Inflate(Resource.Layout.DialogTitle, null, false) as TextView;
                    // A custom title replaces the platform title, which gives callers a view to
                    // focus or to set LabelFor on.
                    _builder.SetCustomTitle(this.TitleView);
                }

                this.TitleView.Text = title;
            }
            return this;
        }   
        
        public OloAlertDialogBuilder SetPositiveButtonLegacy(string buttonText, EventHandler<DialogClickEventArgs> handler)
        {
            if (!buttonText.IsNullOrEmpty())
            {
                // Empty text adds no button, so a dialog can end up with no buttons at all.
                _builder.SetPositiveButton(buttonText, handler );
            }

            return this; 
        }

        public OloAlertDialogBuilder SetPositiveButton(string buttonText)
        {
            if (!buttonText.IsNullOrEmpty())
            {
                // The cast picks the handler overload for null. Clicks are then left to listeners
                // attached to the button later, as DialogFragmentBase does.
                _builder.SetPositiveButton(buttonText,(EventHandler<DialogClickEventArgs>)null);
            }
         
            return this;
        }

        public OloAlertDialogBuilder SetNegativeButtonLegacy(string buttonText, EventHandler<DialogClickEventArgs> handler)
        {
            if (!buttonText.IsNullOrEmpty())
            {
                _builder.SetNegativeButton(buttonText, handler);
            }

            return this;
        }

        public OloAlertDialogBuilder SetNegativeButton(string buttonText)
        {
            if (!buttonText.IsNullOrEmpty())
            {
                _builder.SetNegativeButton(buttonText, (EventHandler<DialogClickEventArgs>)null);
            }

            return this;
        }

        public OloAlertDialogBuilder SetNeutralButtonLegacy(string buttonText, EventHandler<DialogClickEventArgs> handler)
        {
            if (!buttonText.IsNullOrEmpty())
            {
                _builder.SetNeutralButton(buttonText, handler);
            }

            return this;
        }

        public OloAlertDialogBuilder SetNeutralButton(string buttonText)
        {
            if (!buttonText.IsNullOrEmpty())
            {
                _builder.SetNeutralButton(buttonText, (EventHandler<DialogClickEventArgs>)null);
            }

            return this;
        }

        public OloAlertDialogBuilder SetSingleChoiceItems (IListAdapter adapter, int checkItem, EventHandler<DialogClickEventArgs> handler)
        {
            if (adapter != null)
            {
                _builder.SetSingleChoiceItems(adapter, checkItem, handler);
            }

            return this;
        }

        public void SetDialogAdaFocus(int focusDelayMs = FocusDelayMs)
        {
            // A dialog with a title focuses the title, and one with only a message focuses the
            // message; with neither, nothing happens.
            var focLabel = TitleView ?? MessageView;

            if (focLabel != null)
            {
                // An accessibility-focused event is sent at once, then SetAdaFocus is called with
                // the delay.
                focLabel.SendAccessibilityEvent(EventTypes.ViewAccessibilityFocused);

                focLabel.SetAdaFocus(focusDelayMs);
            }
        }
    }
}
