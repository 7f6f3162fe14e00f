/*
 * Billing-account payment option screen that reuses the pay-in-store layout and adds nothing else
 * to PaymentOptionViewBase.
 */
using Android.OS;
using Android.Views;
using AppCore.Constants;

namespace AppCoreUI.Droid.Views.Checkout
{
	public class PayWithBillingAccountView : PaymentOptionViewBase
	{
		protected override int LayoutId => DroidResources.Resource.Layout.Checkout_PayWithPayInStore;
	}
}
