/*
 * Checkout screen for entering a new credit card, with optional camera scanning through card.io.
 * Tapping the scan button runs a camera permission workflow that ends in StartCardIoActivity. The
 * scanned number, CVV, expiry and postal code come back through OnActivityResult into the view
 * model. SetFocus moves focus to the field that matches a view-model focus id, and a text handler
 * on the expiry year clears the model value when that field is emptied. OnDestroyView removes the
 * handlers that OnViewCreated adds.
 */
using System;
using Android.App;
using Android.Content;
using AppCore.ViewModels.Checkout;
using static AppCore.ViewModels.Checkout.PaymentOptionViewModelBase;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AppCore.Extensions;
using AppCoreUI.Droid.Extensions;
using Card.IO;
using AppCoreUI.DroidResources;
using Button = Android.Widget.Button;

namespace AppCoreUI.Droid.Views.Checkout
{
	public class PayWithNewCreditCardView : PaymentOptionViewBase
	{
		/// <summary>
		/// These request codes are distinct, so the camera permission result and the card.io result
		/// can be told apart.
		/// </summary>
		private const int RequestCameraPermissionId = 200;
		private const int REQUEST_CODE_CARD_IO = 101;

		private EditText _cardNumber;
		private EditText _expiryMonth;
		private EditText _expiryYear;
		private EditText _cvv;
		private EditText _zip;

		private View _countrySelector;

		protected override int LayoutId => Resource.Layout.Checkout_PayWithNewCreditCard;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			var cardScanButton = view.FindViewById<Button>(Resource.Id.CardScanButton);
			cardScanButton.Click += OnScanButtonClicked;

            _cardNumber = view.FindViewById<EditText>(Resource.Id.CardNumber);
            _expiryMonth = view.FindViewById<EditText>(Resource.Id.ExpirationMonth);
            _expiryYear = view.FindViewById<EditText>(Resource.Id.ExpirationYear);
            _expiryYear.AfterTextChanged += AfterExpirationYearTextChanged;
			_cvv = view.FindViewById<EditText>(Resource.Id.Cvv);
			_zip = view.FindViewById<EditText>(Resource.Id.Zip);

			_countrySelector = view.FindViewById(Resource.Id.BillingCountry);
		}

		protected override void OnLoadingComplete()
		{
			base.OnLoadingComplete();

			AddFocusCommand(SelectCountryCommandFinished, ViewModel.SelectCountryCommand);
		}

		/// <summary>
		/// Field focus ids from the view model are mapped to the matching EditText, and any other
		/// id falls through to the base implementation.
		/// </summary>
		protected override void SetFocus(int focusId)
		{
			switch (focusId)
			{
				case FocusControl_CardNumber:
					_cardNumber.RequestFocus();
					break;
				case FocusControl_ExpiryMonth:
					_expiryMonth.RequestFocus();
					break;
				case FocusControl_ExpiryYear:
					_expiryYear.RequestFocus();
					break;
				case FocusControl_Cvv:
					_cvv.RequestFocus();
					break;
				case FocusControl_ZipCode:
					_zip.RequestFocus();
					break;
				default:
					base.SetFocus(focusId);
					break;
			}
		}

		public override void OnActivityResult (int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			// Activity result handling
			if (data != null && data.HasExtra (CardIOActivity.ExtraScanResult))
			{
				// The month is converted with ToString for the model property, and the other
				// scanned values are assigned directly.
				var scanResult = data.GetParcelableExtra (CardIOActivity.ExtraScanResult).JavaCast<CreditCard> ();

				ViewModel.CardNumber = scanResult.CardNumber;
                ViewModel.CVV = scanResult.Cvv;
                ViewModel.ExpiryMonth = scanResult.ExpiryMonth.ToString();
                ViewModel.ExpiryYear = scanResult.ExpiryYear;
                ViewModel.ZipCode = scanResult.PostalCode;

				ViewModel.LogCardScanEvent (PayWithNewCreditCardViewModel.CardScanEventType.Success);
			}
			else
			{
				// Any result that carries no scan result extra is logged as a cancel.
				ViewModel.LogCardScanEvent (PayWithNewCreditCardViewModel.CardScanEventType.Cancel);
			}
		}

		public override void OnRequestPermissionsResult (int requestCode, string[] permissions,
			[GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			// Android delivers empty arrays when the permission prompt is interrupted, so there is
			// nothing to act on.
			if (permissions.Length == 0 || grantResults.Length == 0)
			{
				return;
			}

			if (requestCode == RequestCameraPermissionId)
			{
				// This request code asks only for the camera permission, so the first entry
				// decides the outcome. A denial does nothing here.
				if (grantResults[0] == Android.Content.PM.Permission.Granted)
				{
					StartCardIoActivity();
				}
			}
		}

		private PayWithNewCreditCardViewModel ViewModel => (PayWithNewCreditCardViewModel)base.ViewModel;

		public override void OnDestroyView()
		{
            // This runs before the base call, while View still returns the layout, and removes the
            // two handlers that OnViewCreated attached.
            View.FindViewById<Button>(Resource.Id.CardScanButton).Click -= OnScanButtonClicked;
            _expiryYear.AfterTextChanged -= AfterExpirationYearTextChanged;
			base.OnDestroyView();
		}

		private void OnScanButtonClicked(object sender, EventArgs e)
		{
			// The permission workflow runs on a thread-pool task. It receives the camera
			// permission, StartCardIoActivity as the action to run, a localized camera permission
			// message, and RequestCameraPermissionId.
			System.Threading.Tasks.Task.Run(async () => await this.RequestPermissionWorkFlowAsync(new[] { Android.Manifest.Permission.Camera }, StartCardIoActivity,
								GetLanguage("PaymentOptions_CameraPermission"), RequestCameraPermissionId));
		}

        private void AfterExpirationYearTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            // Emptying the year field sets the model's ExpiryYear back to null. The null check
            // skips the assignment when the value is already null.
            if (_expiryYear.Text.IsNullOrEmpty() && ViewModel.ExpiryYear != null)
            {
                ViewModel.ExpiryYear = null;
            }
        }

		private void StartCardIoActivity()
		{
            // Logs the prompt and a CardScan screen hit before the scanner is launched.
            // AnalyticsEngine may be null.
            ViewModel.LogCardScanEvent(PayWithNewCreditCardViewModel.CardScanEventType.Prompt);
            ViewModel.AnalyticsEngine?.LogScreenHit("CardScan");

            var scanIntent = new Intent(View.Context, typeof(CardIOActivity));

			// The scanner must capture expiry, CVV and postal code, hides its logo and manual
			// entry, and keeps the app theme. These required fields match the values copied back
			// in OnActivityResult.
			scanIntent.PutExtra(CardIOActivity.ExtraRequireExpiry, true);
			scanIntent.PutExtra(CardIOActivity.ExtraRequireCvv, true);
			scanIntent.PutExtra(CardIOActivity.ExtraRequirePostalCode, true);
			scanIntent.PutExtra(CardIOActivity.ExtraHideLogo, true);
			scanIntent.PutExtra(CardIOActivity.ExtraSuppressManual, true);
			scanIntent.PutExtra(CardIOActivity.ExtraKeepApplicationTheme, true); // Stops CardIO hijacking the application theme

			StartActivityForResult (scanIntent, REQUEST_CODE_CARD_IO);
		}
		
		/// <summary>
		/// Callback paired with SelectCountryCommand through AddFocusCommand. It ignores its
		/// argument and calls SetAdaFocus on the billing country selector when that view was found.
		/// </summary>
		private void SelectCountryCommandFinished(int ignored)
		{
            _countrySelector?.SetAdaFocus();
		}
	}
}
