/*
 * Checkout screen for adding a new gift card that may need a PIN. While the screen is resumed, it
 * listens to the view model. OnPinRequested shows a numeric PIN dialog, and the dialog's Ok result
 * returns through OnActivityResult to set Pin and run AddPaymentCommand again.
 * OnAddPaymentCommandFinished closes the dialog only once the account is valid, and the dialog's
 * negative button clears the PIN and closes the dialog.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using AppCore.Constants;
using AppCore.ViewModels.Checkout;
using static AppCore.ViewModels.Checkout.PaymentOptionViewModelBase;
using AppCoreUI.Droid.Dialogs;
using System;

namespace AppCoreUI.Droid.Views.Checkout
{
  public class PayWithNewGiftCardView : PaymentOptionViewBase
	{
    /// <summary>
    /// The dialog is targeted at this fragment with this request code. The tag lets an existing
    /// dialog be found again, so a second one is not created.
    /// </summary>
    private const int REQUEST_CODE_PIN_INPUT_DIALOG = 20033;
    private const string PIN_DIALOG_FRAGMENT_TAG = "PinDialogFragment";

    private EditText _cardNumber;

		protected override void SetFocus(int focusId)
		{
			if (focusId == FocusControl_CardNumber)
			{
				_cardNumber?.RequestFocus();
			}
			else
			{
				base.SetFocus(focusId);
			}
		}

    /// <summary>
    /// The view model's PIN request and add-payment result are handled only while the screen is
    /// in the foreground.
    /// </summary>
    public override void OnResume()
    {
      base.OnResume();
      ViewModel.OnPinRequested += OnPinRequested;
      ViewModel.OnAddPaymentCommandFinished += OnAddPaymentCommandFinished;
    }

    public override void OnPause()
    {
      base.OnPause();
      ViewModel.OnPinRequested -= OnPinRequested;
      ViewModel.OnAddPaymentCommandFinished -= OnAddPaymentCommandFinished;
    }

    protected override int LayoutId => DroidResources.Resource.Layout.Checkout_PayWithNewGiftCard;

    public override void OnActivityResult(int requestCode, int resultCode, Intent data)
    {
      // Results for other requests, and any result other than Ok, are ignored.
      if (ViewModel == null || requestCode != REQUEST_CODE_PIN_INPUT_DIALOG || resultCode != (int)Android.App.Result.Ok)
      {
        return;
      }

      // A missing intent leaves Pin null. The payment command then runs with whatever Pin holds.
      ViewModel.Pin = data?.GetStringExtra("result");
      ViewModel.AddPaymentCommand.Execute(null);
    }

    private void OnPinRequested(object sender, EventArgs args)
    {
      var pinDialog =
        FragmentManager.FindFragmentByTag(PIN_DIALOG_FRAGMENT_TAG) as TextInputDialogFragment;
      if (pinDialog == null)
      {
        pinDialog = TextInputDialogFragment.GetInstance(
          GetLanguage("PaymentOptions_PinRequired_Title"),
          GetLanguage("PaymentOptions_Pin"),
          GetLanguage("PaymentOptions_PinText"),
          GetLanguage("PaymentOptions_Submit"),
          GetLanguage("PaymentOptions_Cancel"));

        pinDialog.MaxInputLength = ViewModel.MaxPinLength;
        // The buttons do not close the dialog themselves, so a rejected PIN keeps it open. It
        // closes on a valid account or on the negative button.
        pinDialog.AutoDismissOnButtonClick = false;
        pinDialog.TextInputType = Android.Text.InputTypes.ClassNumber;
        pinDialog.SetTargetFragment(this, REQUEST_CODE_PIN_INPUT_DIALOG);

        // The handler is attached only when the dialog is created here, so a reused dialog is not
        // subscribed twice.
        pinDialog.DialogButtonClicked += OnDialogButtonClicked;
      }

      pinDialog.Show(FragmentManager, PIN_DIALOG_FRAGMENT_TAG);
    }

    private void OnAddPaymentCommandFinished(object sender, EventArgs args)
    {
      var dialog = (TextInputDialogFragment)FragmentManager.FindFragmentByTag(PIN_DIALOG_FRAGMENT_TAG);
      if (dialog != null && ViewModel.AccountIsValid)
      {
        // DismissAllowingStateLoss still closes the dialog when the fragment state has already
        // been saved.
        dialog.DismissAllowingStateLoss();
      }
    }

    private void OnDialogButtonClicked(object sender, DialogFragmentBase.ButtonClickEventArgs args)
    {
      if (args.Button != DialogButtonType.Negative)
      {
        return;
      }

      if (ViewModel != null)
      {
        ViewModel.Pin = "";
      }

      (sender as TextInputDialogFragment)?.DismissAllowingStateLoss();
    }

    private PayWithNewGiftCardViewModel ViewModel => (PayWithNewGiftCardViewModel)base.ViewModel;
	}
}
