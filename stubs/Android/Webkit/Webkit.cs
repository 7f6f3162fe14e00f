// Stand-in for Mono.Android's Android.Webkit: a WebView that renders nothing but keeps its URL and history and calls its clients' callbacks for each load.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
namespace Android.Webkit
{
    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }
    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
        string Method { get; }
    }
    internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url, bool hasGesture)
        {
            Url = Android.Net.Uri.Parse(url);
            HasGesture = hasGesture;
        }
        public Android.Net.Uri Url { get; }
        public bool HasGesture { get; }
        /// <summary>
        /// Always "GET" in this stub, whatever the request; Android reports the request's actual
        /// HTTP method.
        /// </summary>
        public string Method => "GET";
    }
    public enum ClientError
    {
    }
    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
    }
    public abstract class ClientCertRequest : Java.Lang.Object
    {
    }
    public abstract class WebResourceError : Java.Lang.Object
    {
    }
    public class WebResourceResponse : Java.Lang.Object
    {
        public System.IO.Stream Data { get; set; }
    }
    public class HttpAuthHandler : Handler
    {
    }
    public class SslErrorHandler : Handler
    {
    }
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public void SetPluginState(PluginState state) { }
        /// <summary>
        /// Ignored in this stub; Android changes the page's text zoom.
        /// </summary>
        public void SetTextSize(TextSize t) { }
        public sealed class PluginState : Java.Lang.Object
        {
            public static PluginState On { get; } = new PluginState();
        }
        public sealed class TextSize : Java.Lang.Object
        {
            public static TextSize Largest { get; } = new TextSize();
        }
    }
    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        protected WebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, string url) => null;
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => ShouldInterceptRequest(view, request.Url.ToString());
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnPageCommitVisible(WebView view, string url) { }
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void DoUpdateVisitedHistory(WebView view, string url, bool isReload) { }
        public virtual void OnFormResubmission(WebView view, Message dontResend, Message resend) { }
        public virtual void OnReceivedClientCertRequest(WebView view, ClientCertRequest request) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm) { }
        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
        public virtual void OnReceivedLoginRequest(WebView view, string realm, string account, string args) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error) { }
        public virtual void OnScaleChanged(WebView view, float oldScale, float newScale) { }
        public virtual void OnTooManyRedirects(WebView view, Message cancelMsg, Message continueMsg) { }
        public virtual void OnUnhandledInputEvent(WebView view, Android.Views.InputEvent e) { }
        public virtual void OnUnhandledKeyEvent(WebView view, KeyEvent e) { }
        public virtual bool ShouldOverrideKeyEvent(WebView view, KeyEvent e) => false;
    }
    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }
        protected WebChromeClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual View VideoLoadingProgressView => null;
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }
        public interface ICustomViewCallback : IJavaObject
        {
            void OnCustomViewHidden();
        }
    }
    public class WebView : AbsoluteLayout
    {
        private readonly List<string> _history = new List<string>();
        private int _index = -1;
        private WebViewClient _client = new WebViewClient();
        private WebChromeClient _chromeClient;
        private readonly WebSettings _settings = new WebSettings();
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string Url => _index >= 0 ? _history[_index] : null;
        public string OriginalUrl => Url;
        /// <summary>
        /// Never assigned in this stub, so it stays null; Android reports the loaded page's title.
        /// </summary>
        public string Title { get; private set; }
        public int Progress { get; private set; }
        public WebSettings Settings => _settings;
        public bool IsDestroyed { get; private set; }
        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();
        public void SetWebChromeClient(WebChromeClient client) => _chromeClient = client;
        public void LoadUrl(string url)
        {
            if (_index < _history.Count - 1) { _history.RemoveRange(_index + 1, _history.Count - _index - 1); }
            _history.Add(url);
            _index = _history.Count - 1;
            Navigate(url, null);
        }
        public bool CanGoBack() => _index > 0;
        public bool CanGoForward() => _index >= 0 && _index < _history.Count - 1;
        public void GoBack()
        {
            if (CanGoBack()) { Navigate(null, _index - 1); }
        }
        public void GoForward()
        {
            if (CanGoForward()) { Navigate(null, _index + 1); }
        }
        public void Reload()
        {
            if (_index >= 0) { Navigate(null, _index); }
        }
        /// <summary>
        /// ClearCache, OnPause and OnResume do nothing here; Android clears the cache and pauses or
        /// resumes the page's processing.
        /// </summary>
        public void ClearCache(bool includeDiskFiles) { }
        public void OnPause() { }
        public void OnResume() { }
        /// <summary>
        /// Only sets the flag that makes queued loads return early; Android also releases the
        /// view's internal resources.
        /// </summary>
        public void Destroy() => IsDestroyed = true;
        /// <summary>
        /// Each load posts one fixed callback sequence that always ends in success; Android reports
        /// intermediate progress and calls the error callbacks when a load fails.
        /// </summary>
        private void Navigate(string url, int? historyIndex)
        {
            AndroidHost.Post(() =>
            {
                if (IsDestroyed) { return; }
                var isHistory = historyIndex.HasValue;
                var target = isHistory ? _history[historyIndex.Value] : url;
                var isReload = isHistory && historyIndex.Value == _index;
                if (isHistory) { _index = historyIndex.Value; }
                Progress = 10;
                _client.OnPageStarted(this, target, null);
                // The response is discarded here, whereas Android serves a non-null response
                // instead of loading from the network.
                if (AndroidHost.SdkInt >= 21) { _client.ShouldInterceptRequest(this, new WebResourceRequest(target, false)); }
                else { _client.ShouldInterceptRequest(this, target); }
                _client.OnLoadResource(this, target);
                _client.DoUpdateVisitedHistory(this, target, isReload);
                if (AndroidHost.SdkInt >= 23) { _client.OnPageCommitVisible(this, target); }
                Progress = 100;
                _chromeClient?.OnProgressChanged(this, 100);
                _client.OnPageFinished(this, target);
            });
        }
    }
    public class CookieManager : Java.Lang.Object
    {
        private static readonly CookieManager _instance = new CookieManager();
        private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();
        public static CookieManager Instance => _instance;
        public void RemoveAllCookies(IValueCallback callback)
        {
            _cookies.Clear();
            // Reports true even when nothing was stored; Android passes true only if some cookie
            // was removed.
            if (callback != null) { AndroidHost.Post(() => callback.OnReceiveValue(new Java.Lang.Boolean(true))); }
        }
    }
}
