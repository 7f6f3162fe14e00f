/*
 * Web view screen that only turns on the base class's ClearCacheOnLaunch option.
 */
using Android.App;
using Android.Views;
using AppCoreUI.Droid.Views.Generic;

namespace AppCoreUI.Droid.Views.Checkout
{
	public class LinkLoyaltyWebView : WebView
	{
		protected override bool ClearCacheOnLaunch => true;
	}
}
