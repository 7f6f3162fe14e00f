/*
 * Shows and hides a shared loading indicator around page loads, turns tel: links into a dialer
 * intent, and forwards page start, error, success and finish events to optional delegate
 * properties. Nearly every callback ends by calling CheckNavigationHistoryChanged. That method
 * posts to the hosting activity's UI thread and re-reads whether the web view can go back or
 * forward. It raises NavigationHistoryChanged only when either value differs from the cached pair
 * seeded in the constructor. Once the fragment has no activity, none of the UI-thread work runs.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using AppCore;
using AppCore.UiCore;
using Xamarin.Essentials;
using Uri = Android.Net.Uri;

namespace AppCoreUI.Droid {
	public class OloWebViewClient : WebViewClient {
		/// <summary>
		/// Resolved once from the MvvmCross container; shown when a page starts and hidden when it
		/// finishes or when the older error overload runs.
		/// </summary>
		private LoadingIndicator _loadingIndicator;
		private Fragment _fragment;
		private WebView _webView;
		/// <summary>
		/// Last back and forward states seen; compared on every check so that listeners hear only
		/// real changes.
		/// </summary>
		private bool _canGoBack;
		private bool _canGoForward;
		/// <summary>
		/// Set when the page being loaded failed, so its finish does not report success again.
		/// </summary>
		private bool _pageFailed;

		/// <summary>
		/// Consulted for every URL that was not dialed; returning true tells the web view the URL
		/// was handled and must not be loaded.
		/// </summary>
		public Func<string, bool> OverrideUrlLoading { get; set; }

		public Action<string> PageLoadStarted { get; set; }
		public Action<ClientError, string, string> PageLoadError { get; set; }
		public Action<string> PageLoadSuccess { get; set; }
		/// <summary>
		/// Raised after both success and the older error callback, giving one end-of-load signal
		/// either way.
		/// </summary>
		public Action<string> PageLoadFinished { get; set; }
		public Action NavigationHistoryChanged { get; set; }

		public OloWebViewClient(Fragment fragment, WebView webView)
		{
			_fragment = fragment;
			_loadingIndicator = MvvmCross.Platform.Mvx.Resolve<LoadingIndicator>();
			_webView = webView;
			_canGoBack = _webView.CanGoBack();
			// Seeding from the web view means the first check raises nothing unless history
			// actually moved.
			_canGoForward = _webView.CanGoForward();
		}

		//the only non-base class function that is overriden here has been flagged as ObsoleteAttribute
		//no replacement function has been made available in place of ShouldOverrideUrlLoading
		//https://forums.xamarin.com/discussion/147661/do-we-still-have-to-override-shouldoverrideurlloading-because-its-mark-as-obsolete?new=1
		//https://stackoverflow.com/questions/40262110/override-url-in-android-webview-android
		#pragma warning disable XA0104 // This override is obsolete in Android API level 24 'getUrl'
		#pragma warning disable CS0672 // Member overrides obsolete member
		[Obsolete]
		public override bool ShouldOverrideUrlLoading(WebView view, string url) {
			// A tel: URL with no attached activity is not dialed and falls through to the delegate
			// and base handling like any other URL.
			bool result = false;

			//If this is a telephone number then launch the Dialer
			if (url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase)) {
				if (_fragment?.Activity != null) {
					Intent intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse(url));
					_fragment.Activity.StartActivity(intent);
					result = true;
				}
			}

			if (!result) {
				if (OverrideUrlLoading != null && OverrideUrlLoading(url)) {
					result = true;
				} else {
					// The base client returns false, letting the web view load the URL itself.
					result = base.ShouldOverrideUrlLoading(view, url);
				}
			}
#pragma warning restore CS0672 // Member overrides obsolete member
#pragma warning restore XA0104 // This override is obsolete in Android API level 24 'getUrl'
			// History is checked whether or not the URL was handled.
			CheckNavigationHistoryChanged();
			return result;
		}

		public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
		{
			// The request overload forwards its URL to the string overload, so both paths share
			// the dialer and delegate logic.
			return ShouldOverrideUrlLoading(view, request.Url.ToString());
		}

		public override void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
			base.OnPageStarted(view, url, favicon);
			_pageFailed = false;

			// Posted to the activity's UI thread because the indicator is a UI element; with no
			// activity the indicator is left as it is.
			_fragment?.Activity?.RunOnUiThread(() => _loadingIndicator.Show());

			PageLoadStarted?.Invoke(url);
			CheckNavigationHistoryChanged();
		}

		#pragma warning disable CS0672 // Member overrides obsolete member
		#pragma warning disable XA0109 // This override is deprecated in Android API level 23
		[Obsolete]
		public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
		{
			base.OnReceivedError(view, errorCode, description, failingUrl);
			_pageFailed = true;

			_fragment?.Activity?.RunOnUiThread(() => _loadingIndicator.Hide());

			// Error listeners run before finish listeners, and both receive the failing URL.
			PageLoadError?.Invoke(errorCode, description, failingUrl);
			PageLoadFinished?.Invoke(failingUrl);
			CheckNavigationHistoryChanged();
		}
		#pragma warning restore CS0672 // Member overrides obsolete member
		#pragma warning restore XA0109 // This override is deprecated in Android API level 23

		public override void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);

			_fragment?.Activity?.RunOnUiThread(() => _loadingIndicator.Hide());

			// Success is raised before finish for the same URL; a failed page already had its
			// finish from the error callback.
			if (!_pageFailed) {
				PageLoadSuccess?.Invoke(url);
				PageLoadFinished?.Invoke(url);
			}
			CheckNavigationHistoryChanged();
		}

		public override void DoUpdateVisitedHistory(WebView view, string url, bool isReload)
		{
			base.DoUpdateVisitedHistory(view, url, isReload);

			CheckNavigationHistoryChanged();
		}

		public override void OnLoadResource(WebView view, string url)
		{
			base.OnLoadResource(view, url);

			CheckNavigationHistoryChanged();
		}

		public override void OnFormResubmission(WebView view, Message dontResend, Message resend)
		{
			base.OnFormResubmission(view, dontResend, resend);

			CheckNavigationHistoryChanged();
		}

		public override void OnReceivedClientCertRequest(WebView view, ClientCertRequest request)
		{
			base.OnReceivedClientCertRequest(view, request);

			CheckNavigationHistoryChanged();
		}

		/// <summary>
		/// This newer error overload only checks history; the indicator and PageLoadError are
		/// driven by the older overload.
		/// </summary>
		public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
		{
			base.OnReceivedError(view, request, error);

			CheckNavigationHistoryChanged();
		}

		public override void OnPageCommitVisible(WebView view, string url)
		{
			base.OnPageCommitVisible(view, url);

			CheckNavigationHistoryChanged();
		}

		public override void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm)
		{
			base.OnReceivedHttpAuthRequest(view, handler, host, realm);

			CheckNavigationHistoryChanged();
		}

		public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
		{
			base.OnReceivedHttpError(view, request, errorResponse);

			CheckNavigationHistoryChanged();
		}

		public override void OnReceivedLoginRequest(WebView view, string realm, string account, string args)
		{
			base.OnReceivedLoginRequest(view, realm, account, args);

			CheckNavigationHistoryChanged();
		}

		public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
		{
			base.OnReceivedSslError(view, handler, error);

			CheckNavigationHistoryChanged();
		}

		#pragma warning disable CS0672 // Member overrides obsolete member
		#pragma warning disable XA0108 // This override is obsolete in Android API level 23
		[Obsolete]
		public override void OnTooManyRedirects(WebView view, Message cancelMsg, Message continueMsg)
		{
			base.OnTooManyRedirects(view, cancelMsg, continueMsg);

			CheckNavigationHistoryChanged();
		}
		#pragma warning restore CS0672 // Member overrides obsolete member
		#pragma warning restore XA0108 // This override is obsolete in Android API level 23

		public override void OnScaleChanged(WebView view, float oldScale, float newScale)
		{
			base.OnScaleChanged(view, oldScale, newScale);

			CheckNavigationHistoryChanged();
		}

		public override void OnUnhandledInputEvent(WebView view, InputEvent e)
		{
			base.OnUnhandledInputEvent(view, e);

			CheckNavigationHistoryChanged();
		}

		public override void OnUnhandledKeyEvent(WebView view, KeyEvent e)
		{
			base.OnUnhandledKeyEvent(view, e);

			CheckNavigationHistoryChanged();
		}

		/// <summary>
		/// Android calls this on a background thread, which is why the history check posts to the
		/// UI thread before touching the web view.
		/// </summary>
		public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
		{
			WebResourceResponse result = base.ShouldInterceptRequest(view, request);

			CheckNavigationHistoryChanged();

			return result;
		}

		#pragma warning disable CS0672 // Member overrides obsolete member
		#pragma warning disable XA0101 // getRequestHeaders and getUrl are deprecated in Android API level 21
		[Obsolete]
		public override WebResourceResponse ShouldInterceptRequest(WebView view, string url)
		{
			WebResourceResponse result = base.ShouldInterceptRequest(view, url);

			CheckNavigationHistoryChanged();

			return result;
		}
		#pragma warning restore CS0672 // Member overrides obsolete member
		#pragma warning restore XA0101 // getRequestHeaders and getUrl are deprecated in Android API level 21

		public override bool ShouldOverrideKeyEvent(WebView view, KeyEvent e)
		{
			bool result = base.ShouldOverrideKeyEvent(view, e);

			CheckNavigationHistoryChanged();
			return result;
		}

		private void CheckNavigationHistoryChanged()
		{
			_fragment?.Activity?.RunOnUiThread(() =>
			{
				// The field is assigned only in the constructor, so this returns only if the
				// client was built without a web view.
				if (_webView == null)
					return;

				bool canGoBack = _webView.CanGoBack();
				bool canGoForward = _webView.CanGoForward();

				// Equal pairs return early, so the many callbacks around one navigation raise the
				// event once per actual change.
				if (canGoBack == _canGoBack && canGoForward == _canGoForward) {
					return;
				}

				_canGoBack = canGoBack;
				_canGoForward = canGoForward;

				NavigationHistoryChanged?.Invoke();
			});
		}
	}
}
