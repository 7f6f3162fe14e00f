/*
 * Shows a modal confirm or message dialog with up to three buttons and reports the user's choice
 * back to the target fragment through OnActivityResult. The factory methods fill the Arguments
 * bundle through the properties, OnCreateDialog reads those same properties back to build the
 * dialog, and the button handler is attached only while the fragment is resumed. Any
 * caller-supplied serializable payload is returned in the result intent unchanged.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Java.IO;
using MvvmCross.Platform;
using MvvmCross.Localization;
using Android.Support.V4.App;

namespace AppCoreUI.Droid.Dialogs
{
    public class ConfirmDialogFragment : DialogFragmentBase
    {
        private const string MessageKey      = "Message";
        private const string TitleKey        = "Title";
        private const string YesButtonKey    = "YesButton";
        private const string CancelButtonKey = "CancelButton";
        private const string NeutralButtonKey = "NeutralButton";
        private const string UserDataKey      = "UserData";

        /// <summary>
        /// Extra key under which the result intent carries UserData; receivers read the payload
        /// back with this key.
        /// </summary>
        public static string ResultUserData = "userData";

        /// <summary>
        /// Kept after OnCreateDialog so OnResume can ask the same builder to set accessibility
        /// focus on the dialog.
        /// </summary>
        private OloAlertDialogBuilder _builder;

        /// <summary>
        /// This fragment is displayed as Modal dialog. Leave cancelButton empty for a dialog 
        /// with one button (like a MessageBox). The onResult will have a positive result
        /// by default when the dialog is canceled.
        /// </summary>
        public static ConfirmDialogFragment GetInstance(string message, string yesButton = "Ok", string cancelButton = null, string neutralButton = null, ISerializable userData = null)
        {
            // The object initializer runs the property setters, which write into Arguments, so
            // Arguments must already exist when the constructor returns.
            return new ConfirmDialogFragment
            {
                Message = message,
                YesButton = yesButton,
                CancelButton = cancelButton,
                NeutralButton = neutralButton,
                UserData = userData                
            };
        }

        public static ConfirmDialogFragment GetInstanceWithTitle(string title, string message, string yesButton = "Ok", string cancelButton = null, string neutralButton = null, ISerializable userData = null)
        {
            return new ConfirmDialogFragment
            {
                Title = title,
                Message = message,
                YesButton = yesButton,
                CancelButton = cancelButton,
                NeutralButton = neutralButton,
                UserData = userData
            };
        }

        #region Arguments

        public string Title
        {
            get
            {
                // Every property reads and writes the Arguments bundle directly, so the values are
                // still there when the framework rebuilds the fragment from its arguments.
                return Arguments.GetString(TitleKey);
            }

            set
            {
                Arguments.PutString(TitleKey, value);
            }
        }

        public string Message
        {
            get
            {
                return Arguments.GetString(MessageKey);
            }

            set
            {
                Arguments.PutString(MessageKey, value);
            }
        }

        public string YesButton
        {
            get
            {
                return Arguments.GetString(YesButtonKey);
            }

            set
            {
                Arguments.PutString(YesButtonKey, value);
            }
        }

        public string CancelButton
        {
            get
            {
                return Arguments.GetString(CancelButtonKey);
            }

            set
            {
                Arguments.PutString(CancelButtonKey, value);
            }
        }

        public string NeutralButton
        {
            get
            {
                return Arguments.GetString(NeutralButtonKey);
            }

            set
            {
                Arguments.PutString(NeutralButtonKey, value);
            }
        }

        public ISerializable UserData
        {
            get
            {
                return Arguments.GetSerializable(UserDataKey);
            }

            set
            {
                Arguments.PutSerializable(UserDataKey, value);
            }
        }

        #endregion

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            _builder = new OloAlertDialogBuilder(Activity)
                        .SetTitle(Title)
                        .SetMessage(Message)
                        .SetPositiveButton(YesButton)
                        .SetNegativeButton(CancelButton)
                        .SetNeutralButton(NeutralButton);

            return _builder.Create();
        }
        
		public override void OnResume()
		{
			base.OnResume();
			// The builder is null-checked because OnResume can run before OnCreateDialog has set
			// it.
			_builder?.SetDialogAdaFocus(350);
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler attached per
            // resume, so repeated resume and pause cycles never deliver the same click twice.
            DialogButtonClicked += OnButtonClicked;
		}

        public override void OnPause()
        {
            base.OnPause();
            DialogButtonClicked -= OnButtonClicked;
        }

        private void OnButtonClicked(object sender, ButtonClickEventArgs e)
        {
            // Defaulting to Ok means any button type not matched below is reported as a positive
            // result.
            int result = (int)Result.Ok;

            switch (e.Button)
            {
                case DialogButtonType.Positive:
                    result = (int)Result.Ok;
                    break;
                case DialogButtonType.Negative:
                    result = (int)Result.Canceled;
                    break;
				case DialogButtonType.Neutral:
					// Neutral is reported as FirstUser (1), which keeps it apart from Ok (-1) and
					// Canceled (0).
					result = (int)Result.FirstUser;
					break;
			}

            var data = new Intent();
            data.PutExtra(ResultUserData, UserData);

            // With no target fragment set, the result is silently dropped.
            TargetFragment?.OnActivityResult(
                TargetRequestCode,
                result,
                data);
        }
    }
}
