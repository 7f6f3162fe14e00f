using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AppCore.Annotations;
using AppCore.ViewModels.Generic;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using WebViewModel = AppCore.ViewModels.Generic.WebViewModel;

namespace AppCoreUI.Droid.Views.Generic {
    [HideBasket]
    public class WebView : FragmentBase, IValueCallback, HomeView.IBackButtonHandler {
        /// <summary>
        /// Scheme for pages bundled with the app; GetInitialUrl replaces it with ResourceUrlPrefix,
        /// and such pages also get the largest text size.
        /// </summary>
        private const string LocalUrlPrefix = "local://";
        /// <summary>
        /// Compared case-insensitively as a prefix, so both http and https URLs match.
        /// </summary>
        private const string WebUrlPrefix = "http";
        private const string ResourceUrlPrefix = "file:///android_asset/Web/";

        private ImageButton _buttonBack;
        private ImageButton _buttonForward;
        private ImageButton _buttonRefresh;
        private LinearLayout _linearLayoutButtons;
        private Android.Webkit.WebView _webView;
        private FrameLayout _frameLayoutVideoContainer;

        /// <summary>
        /// Full-screen view handed over by the chrome client while a video plays; it is set
        /// together with _customViewCallback and both are null otherwise, which is what
        /// HandleBackKey and HideVideo test.
        /// </summary>
        private View _customView;
        private Android.Webkit.WebChromeClient.ICustomViewCallback _customViewCallback;

        protected override int LayoutId => Resource.Layout.Generic_WebView;
        /// <summary>
        /// Subclasses return true to wipe the cache and all cookies before the first page is
        /// loaded.
        /// </summary>
        protected virtual bool ClearCacheOnLaunch => false;

        protected override void OnLoadingComplete() {
            base.OnLoadingComplete();
            
            Title = ViewModel.Title;

            // With the footer hidden here, UpdateButtons returns early, so it stays hidden for the
            // life of the view.
            if (ViewModel.HideActions) {
                _linearLayoutButtons.Visibility = ViewStates.Gone;
            }

            if (ClearCacheOnLaunch) {
                _webView.ClearCache(true);
                // Passes this fragment as the IValueCallback; the result is delivered to
                // OnReceiveValue and ignored.
                CookieManager.Instance.RemoveAllCookies(this);
            }

            // Settings are applied before LoadUrl so the first page already renders with them.
            _webView.Settings.LoadWithOverviewMode = true;
            _webView.Settings.UseWideViewPort = true;
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.SetPluginState(WebSettings.PluginState.On);
            
            if (ViewModel.Url.StartsWith(LocalUrlPrefix, StringComparison.OrdinalIgnoreCase)) {
                _webView.Settings.SetTextSize(WebSettings.TextSize.Largest);
            }
            
            _webView.LoadUrl(GetInitialUrl());
            _webView.SetWebChromeClient(new MyWebChromeClient(this));

            var client = new OloWebViewClient(this, _webView) {
                NavigationHistoryChanged = () => {
                    // The callback may arrive off the UI thread, and UpdateButtons touches views,
                    // so it is posted; if the fragment is detached Activity is null and the update
                    // is skipped.
                    Activity?.RunOnUiThread(UpdateButtons);
                },
                PageLoadFinished = _ => {
                    // Accessibility focus is reset after every finished page load, not just the
                    // first.
                    SetInitialAdaFocus();
                },
                OverrideUrlLoading = OverrideUrlLoading
            };
            _webView.SetWebViewClient(client);

            _buttonBack.Click += OnBack;
            _buttonForward.Click += OnForward;
            _buttonRefresh.Click += OnRefresh;

            // Sets the footer for the state before any navigation has happened.
            UpdateButtons();
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            
            _buttonBack = view.FindViewById<ImageButton>(Resource.Id.ImageButtonBack);
            _buttonForward = view.FindViewById<ImageButton>(Resource.Id.ImageButtonNext);
            _buttonRefresh = view.FindViewById<ImageButton>(Resource.Id.ImageButtonRefresh);
            _webView = view.FindViewById<Android.Webkit.WebView>(Resource.Id.WebView);
            _frameLayoutVideoContainer = view.FindViewById<FrameLayout>(Resource.Id.FrameLayoutVideoContainer);
            _linearLayoutButtons = view.FindViewById<LinearLayout>(Resource.Id.LinearLayoutButtons);
        }

        public override void OnPause() {
            base.OnPause();

            // The web view's own pause and resume follow the fragment's lifecycle so the page
            // stops and restarts with it.
            _webView.OnPause();
        }

        public override void OnResume() {
            base.OnResume();
            
            _webView.OnResume();
        }

        /// <summary>
        /// Host back-button hook: returns true, consuming the press, only to leave full-screen
        /// video; otherwise false so the host handles back as usual.
        /// </summary>
        public bool HandleBackKey() {
            if (_customView != null) {
                HideVideo();
                return true;
            }

            return false;
        }

        /// <summary>
        /// No-op when no video is shown, so repeated calls from the back key, the chrome client and
        /// OnDestroyView are harmless.
        /// </summary>
        private void HideVideo() {
            if (_customView == null) {
                return;
            }

            // Return the screen back to its normal state
            _customView.Visibility = ViewStates.Gone;
            _frameLayoutVideoContainer.RemoveAllViews();
            _frameLayoutVideoContainer.Visibility = ViewStates.Invisible;
            // The callback is told after the view is detached and the container hidden, then both
            // fields are cleared so a later video can be shown.
            _customViewCallback.OnCustomViewHidden();

            _customView = null;
            _customViewCallback = null;
        }

        /// <summary>
        /// Returning true makes the web view skip loading the URL because the view model handles
        /// it; false lets normal navigation continue.
        /// </summary>
        private bool OverrideUrlLoading(string url) {
            if (!ViewModel.ShouldHandleUrlInApp(url)) {
                return false;
            }

            ViewModel.ProcessUrlCommand.Execute(url);
            return true;
        }

        /// <summary>
        /// Chrome client that reads and writes the outer fragment's private video fields directly,
        /// so the fragment and client share one full-screen state.
        /// </summary>
        private class MyWebChromeClient : WebChromeClient {
            private readonly WebView _webView;
            private View _videoLoadingProgressView;

            public MyWebChromeClient(WebView webView) {
                _webView = webView;
            }

            public override void OnShowCustomView(View view, ICustomViewCallback callback) {
                // If a view already exists then immediately terminate the new one
                if (_webView._customView != null) {
                    callback.OnCustomViewHidden();
                    return;
                }
                
                // The view is added before the container is made visible, and the fields are
                // stored so HideVideo can undo this later.
                _webView._frameLayoutVideoContainer.AddView(view);
                _webView._customViewCallback = callback;
                _webView._customView = view;
                _webView._frameLayoutVideoContainer.Visibility = ViewStates.Visible;
            }

            public override void OnHideCustomView() {
                _webView.HideVideo();
            }

            /// <summary>
            /// Inflated once and cached; returns null if requested before the fragment has an
            /// activity, and retries on the next call.
            /// </summary>
            public override View VideoLoadingProgressView {
                get {
                    if (_videoLoadingProgressView == null && _webView.Activity != null) {
                        _videoLoadingProgressView = View.Inflate(_webView.Activity, Resource.Layout.Generic_WebView_VideoLoadingProgress, null);
                    }

                    return _videoLoadingProgressView;
                }
            }
        }

        public override void OnDestroyView() {
            // Video is torn down before the base destroys the view, while the container still
            // exists.
            HideVideo();
            base.OnDestroyView();
        }

        public override void OnDestroy() {
            // Each handler removal is null-guarded because OnDestroy can run even if OnViewCreated
            // never assigned the buttons.
            if (_buttonBack != null) {
                _buttonBack.Click -= OnBack;
            }

            if (_buttonForward != null) {
                _buttonForward.Click -= OnForward;
            }

            if (_buttonRefresh != null) {
                _buttonRefresh.Click -= OnRefresh;
            }

            // Releases the native web view after its button handlers are detached.
            _webView?.Destroy();
            base.OnDestroy();
        }

        private void OnForward(object sender, EventArgs e) {
            _webView?.GoForward();
        }

        private void OnBack(object sender, EventArgs e) {
            _webView?.GoBack();
        }

        private void OnRefresh(object sender, EventArgs e) {
            _webView?.Reload();
        }

        /// <summary>
        /// Example: right after loading an http page, OriginalUrl is set and Url starts with http,
        /// so refresh shows; with no history back and forward are Gone, and the footer stays
        /// visible because refresh is shown.
        /// </summary>
        private void UpdateButtons() {
            if (ViewModel == null || ViewModel.HideActions || _webView == null) {
                return;
            }

            var refreshRequired = _webView.OriginalUrl == null || !_webView.Url.StartsWith(WebUrlPrefix, StringComparison.OrdinalIgnoreCase);
            var historyNavigable = _webView.CanGoBack() || _webView.CanGoForward();

            // Back and forward appear together once either direction is possible, then each is
            // enabled or disabled on its own.
            _buttonBack.Visibility = _buttonForward.Visibility = historyNavigable ? ViewStates.Visible : ViewStates.Gone;
            _buttonBack.Enabled = _webView.CanGoBack();
            _buttonBack.DrawEnabledState();
            _buttonForward.Enabled = _webView.CanGoForward();
            _buttonForward.DrawEnabledState();
            _buttonRefresh.Visibility = refreshRequired ? ViewStates.Gone : ViewStates.Visible;

            // The footer disappears only when it would be empty: no refresh and no history in
            // either direction.
            var hideFooter = refreshRequired && !historyNavigable;
            _linearLayoutButtons.Visibility = hideFooter ? ViewStates.Gone : ViewStates.Visible;
        }

        private string GetInitialUrl() {
            if (ViewModel.Url.StartsWith(WebUrlPrefix, StringComparison.OrdinalIgnoreCase)) {
                return ViewModel.Url;
            }

            return ResourceUrlPrefix + ViewModel.Url.Substring(LocalUrlPrefix.Length);
        }

        /// <summary>
        /// Receives the RemoveAllCookies result from OnLoadingComplete.
        /// </summary>
        public void OnReceiveValue(Java.Lang.Object value) {
            // We don't care.
        }

        /// <summary>
        /// Hard cast: a different view model type throws InvalidCastException.
        /// </summary>
        private WebViewModel ViewModel => (WebViewModel)base.ViewModel;
    }
}
