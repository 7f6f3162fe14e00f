/*
 * Shows the vendor screen for asking to be notified when ordering becomes available, and wires it
 * to its view model. Once loading completes it sets the title, subscribes to the view model's
 * success event and moves focus to the email field when NotifyCommand reports an invalid email. A
 * success shows a non-cancelable confirmation dialog whose result comes back through
 * OnActivityResult and runs CloseCommand.
 */
using Android.Runtime;
using AppCore.Localizations;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Vendor;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Views;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.DroidResources;
using AppCore.Domain.Enums;
using AppCore.ViewModels.Behaviors.Interfaces;

namespace AppCore.Droid.Views.Vendor
{
    public class NotifyOrderingAvailableView : FragmentBase
    {
        /// <summary>
        /// Request code that ties the confirmation dialog's result back to this fragment in
        /// OnActivityResult.
        /// </summary>
        private const int REQUEST_CODE_FINISH_VIEW_DIALOG = 20032;

        protected override int LayoutId => Resource.Layout.Vendor_NotifyOrderingAvailable;

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            Title = GetLanguage(TranslationKey.NotifyOrderingAvailable_Title);

            // Paired with the removal in OnPause, so each load and pause cycle holds one handler
            // instead of stacking another that would show the dialog again.
            ViewModel.OnNotifySuccess += OnNotificationSuccess;

            AddFocusCommand(
                x => 
                {
                    // Any other error code leaves focus where it is.
                    if(x == ErrorCode.InValidated_EMailAddress)
                        this.View.FindViewById(Resource.Id.EmailAddress).SetAdaFocus();
                }, 
                ViewModel.NotifyCommand);
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.OnNotifySuccess -= OnNotificationSuccess;
        }

        private void OnNotificationSuccess(object sender, System.EventArgs e)
        {
            var title = GetLanguage(TranslationKey.NotifyOrderingAvailable_AlertMessageTitle);
            var message = GetLanguage(TranslationKey.NotifyOrderingAvailable_AlertMessage);

            var finishDialog = ConfirmDialogFragment.GetInstanceWithTitle(title, message, "Ok");
            // Setting this fragment as the target with the request code is what routes the
            // dialog's result into OnActivityResult.
            finishDialog.SetTargetFragment(this, REQUEST_CODE_FINISH_VIEW_DIALOG);
            // The dialog cannot be dismissed by back or an outside tap, so the screen closes only
            // through the dialog's result.
            finishDialog.Cancelable = false;
            finishDialog.Show(FragmentManager, "FinishViewDialog");
        }

        public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent data)
        {
            // Any result code closes the screen, because the check is on the request code only.
            if (requestCode == REQUEST_CODE_FINISH_VIEW_DIALOG)
            {
                ViewModel.CloseCommand.Execute();
            }
        }

        /// <summary>
        /// Hides the base property with a typed view; the `as` cast yields null if the base holds
        /// another view model type.
        /// </summary>
        new NotifyOrderingAvailableViewModel ViewModel
        {
            get => base.ViewModel as NotifyOrderingAvailableViewModel;
            set => base.ViewModel = value;
        }
    }
}
