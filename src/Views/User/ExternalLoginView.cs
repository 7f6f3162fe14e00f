/*
 * Runs external-provider sign-in with the basket hidden. Once loading completes, the view model's
 * ForceWebView flag decides between loading the auth URI in an embedded WebView and opening it in
 * an external browser activity. Each page loaded in the WebView is passed, with the view model, to
 * the URL processor. In browser mode, the in-process flag saved on pause and the view model's
 * state on resume together decide whether the warning icon, label and try-again button appear.
 * Try-again opens the browser again.
 */
using System;
using AppCore.Annotations;
using AppCore.Services;
using AppCore.ViewModels;
using AppCore.ViewModels.User;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User
{
    [HideBasket]
    public class ExternalLoginView : FragmentBase
    {
        private TextView _tryAgainButton;
        private WebView _webView;
        /// <summary>
        /// Snapshot of the view model's in-process flag, taken in OnPause and read in OnResume.
        /// </summary>
        private bool _externalAuthInProgress;

        protected override int LayoutId => Resource.Layout.User_Login_ExternalLogin;

        private ExternalLoginViewModel ViewModel => base.ViewModel as ExternalLoginViewModel;

        public ExternalLoginView()
        {
            _externalAuthInProgress = false;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _tryAgainButton = View.FindViewById<TextView>(Resource.Id.ButtonContainer);
            _tryAgainButton.Click += OnTryAgainButtonClicked;

            _webView = view.FindViewById<WebView>(Resource.Id.WebView);
            _webView.Settings.LoadWithOverviewMode = true;
            _webView.Settings.UseWideViewPort = true;
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.MixedContentMode = MixedContentHandling.NeverAllow;
            _webView.Settings.SetPluginState(WebSettings.PluginState.On); // Must be turned on for Recaptcha to work

            // Each successful page load hands its URL to WebViewPageLoaded.
            var webViewClient = new OloWebViewClient(this, _webView)
            {
                PageLoadSuccess = url => WebViewPageLoaded(url)
            };
            _webView.SetWebViewClient(webViewClient);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            Title = ViewModel.Title;
            if (ViewModel.ForceWebView)
            {
                _webView.LoadUrl(ViewModel.ExternalAuthUri.ToString());
            }
            else
            {
                // To avoid SignInWithGoogle bug of disabling a clicked button, the previously-visible
                // WebView on the login page is hidden and an external browser activity is launched instead.
                _webView.Visibility = ViewStates.Gone;
                LaunchExternalLoginActivity();
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // The failure views show only when a browser login was in process at the last pause,
            // is still in process now, and WebView mode is off. On the first resume the snapshot
            // is still false, so they stay hidden.
            SetAuthFailureViewVisibility(_externalAuthInProgress && ViewModel.ExternalLoginInProcess && !ViewModel.ForceWebView);
        }

        public override void OnPause()
        {
            base.OnPause();

           // Captured after the browser launch has set the flag, so on returning the retry views
           // appear if the view model still reports a login in process.
           _externalAuthInProgress = ViewModel.ExternalLoginInProcess;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (_tryAgainButton != null)
            {
                _tryAgainButton.Click -= OnTryAgainButtonClicked;
            }
        }

        private void SetAuthFailureViewVisibility(bool visible)
        {
            View.FindViewById<ImageView>(Resource.Id.WarningIcon).Visibility =
                    visible ? ViewStates.Visible : ViewStates.Gone;
            View.FindViewById<TextView>(Resource.Id.WarningLabel).Visibility =
                visible ? ViewStates.Visible : ViewStates.Gone;
            _tryAgainButton.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OnTryAgainButtonClicked(object sender, EventArgs e)
        {
            LaunchExternalLoginActivity();
        }

        private void LaunchExternalLoginActivity()
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(ViewModel.ExternalAuthUri.ToString()));
            StartActivity(intent);
            // Set after starting the browser so the next pause records that a login is in process.
            ViewModel.ExternalLoginInProcess = true;
        }

        private void WebViewPageLoaded(string url)
        {
            // The loaded URL string becomes a System.Uri, which is processed together with the
            // view model before initial accessibility focus is set.
            UrlProcessor.ProcessExternalAuthUri(new System.Uri(url), ViewModel);
            SetInitialAdaFocus();
        }
    }
}
