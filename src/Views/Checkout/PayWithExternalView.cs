/*
 * Payment option screen that only supplies the external payment layout; the rest of its behaviour
 * comes from PaymentOptionViewBase.
 */
using Android.Views;
using Android.OS;
using AppCore.Constants;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.Checkout
{
	public class PayWithExternalView : PaymentOptionViewBase
	{
		protected override int LayoutId => Resource.Layout.Checkout_PayWithExternal;
	}
}
