/*
 * Dialog fragment that asks for one line of text and returns it to a target fragment through
 * OnActivityResult. Each setting lives in Arguments and is pushed to the views by an Update method
 * once OnCreateDialog has found them, so properties can be set before the dialog exists. A
 * positive click sends the text under the "result" extra with Result.Ok. A negative click or
 * cancellation sends Result.Canceled with no data, and a neutral click sends nothing.
 * DialogFragmentBase raises those clicks and dismisses the dialog afterwards by default.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Dialogs
{
    public partial class TextInputDialogFragment : DialogFragmentBase
    {
        /// <summary>
        /// Keys into Arguments; each only needs to be unique within this fragment's bundle.
        /// </summary>
        private const string InputLengthKey = "InputLength";
        private const string InputTypeKey = "InputType";
        private const string MessageKey = "Message";
        private const string TitleKey = "Title";
        private const string InputHintKey = "InputHint";
        private const string PositiveButtonTextKey = "PositiveButtonText";
        private const string NegativeButtonTextKey = "NegativeButtonText";
        private const string NeutralButtonTextKey = "NeutralButtonText";
        private const string InitialInputTextKey = "InitialInputText";
        /// <summary>
        /// Value of MaxInputLength that requests no length limit.
        /// </summary>
        public static readonly int NoMaxLength = -1;

        public TextInputDialogFragment()
        {
            MaxInputLength = NoMaxLength;
            // InputTypes.Null means no type was requested, and UpdateInputType then leaves the
            // EditText's type as it is.
            TextInputType = InputTypes.Null;
        }

        /// <summary>
        /// Null until OnCreateDialog runs; UpdateInputType, UpdateInputHint, UpdateInputText and
        /// the InputText getter all check for this.
        /// </summary>
        private EditText _input;
        private TextView _message;

        /// <summary>
        /// With the defaults the dialog has "Ok" and "Cancel" buttons and no neutral one, because
        /// NeutralButtonText stays null and the builder skips empty text.
        /// </summary>
        public static TextInputDialogFragment GetInstance(string title, string inputHint, string message=null, string positiveButton="Ok", string negativeButton="Cancel")
        {
            return new TextInputDialogFragment
            {
                Title = title,
                Message = message,
                InputHint = inputHint,
                PositiveButtonText = positiveButton,
                NegativeButtonText = negativeButton
            };           
        }

        /// <summary>
        /// Subscribes in OnResume and unsubscribes in OnPause, so clicks are handled only while the
        /// dialog is in the foreground.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            DialogButtonClicked += OnButtonClicked;
        }

        public override void OnPause()
        {
            base.OnPause();
            DialogButtonClicked -= OnButtonClicked;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Asks for the soft keyboard to be visible when the dialog opens; OnCreateDialog has
            // already built Dialog at this point.
            Dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var view = (ViewGroup)LayoutInflater.From(Activity).Inflate(Resource.Layout.InputDialog, null);

            _input = view.FindViewById<EditText>(Resource.Id.Input);
            // Displays the entered text on a single line.
            _input.TransformationMethod = new SingleLineTransformationMethod();

            // Settings stored before the views existed are applied now that _input is set.
            UpdateMaxInputLength();
            UpdateInputType();
            UpdateInputHint();

            // Reads the stored initial text, because InputText's getter now returns the EditText
            // contents instead.
            UpdateInputText();

            _message = view.FindViewById<TextView>(Resource.Id.InputMessage);
            UpdateMessage();

            var builder = new OloAlertDialogBuilder(Activity)
                    .SetView(view)
                    .SetPositiveButton(PositiveButtonText)
                    .SetNegativeButton(NegativeButtonText)
                    .SetNeutralButton(NeutralButtonText)
                    .SetTitle(Title);

            if (builder.TitleView != null)
            {
                // Marks the title as the label of the input field for accessibility services.
                builder.TitleView.LabelFor = Resource.Id.Input;
            }

            return builder.Create();
        }

        public int MaxInputLength
        {
            // A missing key would read as 0, but the constructor stores NoMaxLength first.
            get { return Arguments.GetInt(InputLengthKey); }
            set
            {
                Arguments.PutInt(InputLengthKey, value);
                UpdateMaxInputLength();
            }
        }

        public InputTypes TextInputType
        {
            // The enum is stored as its int value and cast back on read.
            get { return (InputTypes)Arguments.GetInt(InputTypeKey); }
            set
            {
                Arguments.PutInt(InputTypeKey, (int)value);
                UpdateInputType();
            }
        }

        public string InputText
        {
            get {
                // Before the view exists this returns the stored initial text; afterwards it
                // returns whatever the user has typed.
                return this._input == null ? Arguments.GetString(InitialInputTextKey): this._input.Text;
            }
            set
            {
                Arguments.PutString(InitialInputTextKey, value);
                UpdateInputText();
            }
        }

        public string Title
        {
            get { return Arguments.GetString(TitleKey); }
            set
            {
                Arguments.PutString(TitleKey, value);
                // UpdateTitle finds nothing before the dialog exists; in that case OnCreateDialog
                // reads Title when it builds the dialog.
                UpdateTitle();
            }
        }

        public string InputHint
        {
            get { return Arguments.GetString(InputHintKey); }
            set
            {
                Arguments.PutString(InputHintKey, value);
                UpdateInputHint();
            }
        }

        public string Message
        {
            get { return Arguments.GetString(MessageKey); }
            set
            {
                Arguments.PutString(MessageKey, value);
                UpdateMessage();
            }
        }

        public string PositiveButtonText
        {
            get { return Arguments.GetString(PositiveButtonTextKey); }
            set
            {
                Arguments.PutString(PositiveButtonTextKey, value);
                // Before the dialog exists no button is found, and OnCreateDialog uses the stored
                // text instead.
                SetButtonText(value, DialogButtonType.Positive);
            }
        }

        public string NegativeButtonText
        {
            get { return Arguments.GetString(NegativeButtonTextKey); }
            set
            {
                Arguments.PutString(NegativeButtonTextKey, value);
                SetButtonText(value, DialogButtonType.Negative);
            }
        }

        public string NeutralButtonText
        {
            get { return Arguments.GetString(NeutralButtonTextKey); }
            set
            {
                Arguments.PutString(NeutralButtonTextKey, value);
                SetButtonText(value, DialogButtonType.Neutral);
            }
        }

        private void OnButtonClicked(object sender, DialogFragmentBase.ButtonClickEventArgs e)
        {
            var button = e.Button;
            if (button == DialogButtonType.Negative)
            {
                // Without a target fragment the outcome is not reported anywhere.
                if (TargetFragment != null)
                {
                    TargetFragment.OnActivityResult(TargetRequestCode, (int)Result.Canceled, null);
                }
            }
            else if (button == DialogButtonType.Positive)
            {
                if (TargetFragment != null)
                {
                    var intent = new Intent();
                    // _input is set here, since the buttons exist only after OnCreateDialog has
                    // run.
                    intent.PutExtra("result", _input.Text);
                    TargetFragment.OnActivityResult(TargetRequestCode, (int)Result.Ok, intent);
                }
            }
        }

        private void UpdateInputType()
        {
            if (_input == null || TextInputType == InputTypes.Null)
            {
                return;
            }

            if (TextInputType != InputTypes.Null)
            {
                _input.InputType = TextInputType;
            }
        }

        private void UpdateInputHint()
        {
            if (_input == null)
            {
                return;
            }

            _input.Hint = InputHint;
        }

        private void UpdateInputText()
        {
            if (_input == null)
            {
                return;
            }

            _input.Text = Arguments.GetString(InitialInputTextKey);
        }

        private void UpdateMessage()
        {
            if (_message == null) return;

            _message.Text = Message;
            // A null, empty or whitespace-only message hides the view so it takes no space.
            _message.Visibility = string.IsNullOrWhiteSpace(Message) ? ViewStates.Gone : ViewStates.Visible;
        }

        private void UpdateTitle()
        {
            // Looks for the support AlertDialog that OnCreateDialog builds, so the title updates
            // once the dialog exists.
            var titleLabel = (Dialog as Android.Support.V7.App.AlertDialog)?.FindViewById<TextView>(Resource.Id.DialogTitle);
            if (titleLabel != null)
            {
                titleLabel.Text = Title;
            }
        }
    }
}
