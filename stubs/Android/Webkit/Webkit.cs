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
        bool IsForMainFrame { get; }
        bool HasGesture { get; }
        bool IsRedirect { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url, bool hasGesture)
        {
            Url = Android.Net.Uri.Parse(url);
            HasGesture = hasGesture;
        }

        public Android.Net.Uri Url { get; }
        public bool IsForMainFrame => true;
        public bool HasGesture { get; }
        public bool IsRedirect => false;
        public string Method => "GET";
        public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
        BadUrl = -12,
    }

    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }

    public enum CacheModes
    {
        Default = -1,
        NoCache = 2,
        CacheElseNetwork = 1,
    }

    public abstract class ClientCertRequest : Java.Lang.Object
    {
        public abstract string Host { get; }
        public abstract void Cancel();
        public abstract void Ignore();
    }

    public abstract class WebResourceError : Java.Lang.Object
    {
        public abstract ClientError ErrorCode { get; }
        public abstract Java.Lang.ICharSequence DescriptionFormatted { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            Data = data;
        }

        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, System.IO.Stream data)
            : this(mimeType, encoding, data)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseHeaders = responseHeaders;
        }

        public string MimeType { get; set; }
        public string Encoding { get; set; }
        public System.IO.Stream Data { get; set; }
        public int StatusCode { get; private set; } = 200;
        public string ReasonPhrase { get; private set; } = "OK";
        public IDictionary<string, string> ResponseHeaders { get; set; }
    }

    public class HttpAuthHandler : Handler
    {
        public virtual void Cancel()
        {
        }

        public virtual void Proceed(string username, string password)
        {
        }
    }

    public class SslErrorHandler : Handler
    {
        public virtual void Cancel()
        {
        }

        public virtual void Proceed()
        {
        }
    }

    /// <summary>A WebView's settings (kept, not used).</summary>
    public abstract class WebSettings : Java.Lang.Object
    {
        public abstract bool JavaScriptEnabled { get; set; }
        public abstract bool DomStorageEnabled { get; set; }
        public abstract bool LoadWithOverviewMode { get; set; }
        public abstract bool UseWideViewPort { get; set; }
        public abstract MixedContentHandling MixedContentMode { get; set; }
        public abstract bool BuiltInZoomControls { get; set; }
        public abstract bool DisplayZoomControls { get; set; }
        public abstract bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public abstract bool MediaPlaybackRequiresUserGesture { get; set; }
        public abstract string UserAgentString { get; set; }
        public abstract CacheModes CacheMode { get; set; }
        public abstract bool AllowFileAccess { get; set; }
        public abstract int TextZoom { get; set; }
        public abstract void SetPluginState(PluginState state);
        public abstract void SetTextSize(TextSize t);
        public abstract void SetSupportZoom(bool support);
        public abstract void SetAppCacheEnabled(bool flag);

        public sealed class PluginState : Java.Lang.Object
        {
            private PluginState()
            {
            }

            public static PluginState On { get; } = new PluginState();
            public static PluginState OnDemand { get; } = new PluginState();
            public static PluginState Off { get; } = new PluginState();
        }

        public sealed class TextSize : Java.Lang.Object
        {
            private TextSize()
            {
            }

            public static TextSize Smallest { get; } = new TextSize();
            public static TextSize Smaller { get; } = new TextSize();
            public static TextSize Normal { get; } = new TextSize();
            public static TextSize Larger { get; } = new TextSize();
            public static TextSize Largest { get; } = new TextSize();
        }
    }

    internal sealed class PlainWebSettings : WebSettings
    {
        public override bool JavaScriptEnabled { get; set; }
        public override bool DomStorageEnabled { get; set; }
        public override bool LoadWithOverviewMode { get; set; }
        public override bool UseWideViewPort { get; set; }
        public override MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;
        public override bool BuiltInZoomControls { get; set; }
        public override bool DisplayZoomControls { get; set; } = true;
        public override bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public override bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public override string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 9) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/74.0 Mobile Safari/537.36";
        public override CacheModes CacheMode { get; set; } = CacheModes.Default;
        public override bool AllowFileAccess { get; set; } = true;
        public override int TextZoom { get; set; } = 100;
        public PluginState Plugins { get; private set; } = PluginState.Off;
        public TextSize Size { get; private set; } = TextSize.Normal;
        public override void SetPluginState(PluginState state) => Plugins = state;
        public override void SetTextSize(TextSize t) => Size = t;
        public override void SetSupportZoom(bool support) { }
        public override void SetAppCacheEnabled(bool flag) { }
    }

    /// <summary>Receives page-load callbacks; the defaults do nothing.</summary>
    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient()
        {
        }

        protected WebViewClient(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());

        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, string url) => null;

        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => ShouldInterceptRequest(view, request.Url.ToString());

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnPageCommitVisible(WebView view, string url)
        {
        }

        public virtual void OnLoadResource(WebView view, string url)
        {
        }

        public virtual void DoUpdateVisitedHistory(WebView view, string url, bool isReload)
        {
        }

        public virtual void OnFormResubmission(WebView view, Message dontResend, Message resend)
        {
        }

        public virtual void OnReceivedClientCertRequest(WebView view, ClientCertRequest request)
        {
        }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm)
        {
        }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
        }

        public virtual void OnReceivedLoginRequest(WebView view, string realm, string account, string args)
        {
        }

        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
        }

        public virtual void OnScaleChanged(WebView view, float oldScale, float newScale)
        {
        }

        public virtual void OnTooManyRedirects(WebView view, Message cancelMsg, Message continueMsg)
        {
        }

        public virtual void OnUnhandledInputEvent(WebView view, Android.Views.InputEvent e)
        {
        }

        public virtual void OnUnhandledKeyEvent(WebView view, KeyEvent e)
        {
        }

        public virtual bool ShouldOverrideKeyEvent(WebView view, KeyEvent e) => false;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient()
        {
        }

        protected WebChromeClient(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual View VideoLoadingProgressView => null;

        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }

        public virtual void OnReceivedTitle(WebView view, string title)
        {
        }

        public virtual void OnShowCustomView(View view, ICustomViewCallback callback)
        {
        }

        public virtual void OnHideCustomView()
        {
        }

        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;

        public interface ICustomViewCallback : IJavaObject
        {
            void OnCustomViewHidden();
        }
    }

    public class JsResult : Java.Lang.Object
    {
        public void Confirm()
        {
        }

        public void Cancel()
        {
        }
    }

    /// <summary>Shows web pages: here it keeps the URL and back/forward list and runs the clients' callbacks (posted) for each load.</summary>
    public class WebView : AbsoluteLayout
    {
        private readonly List<string> _history = new List<string>();
        private int _index = -1;
        private WebViewClient _client = new WebViewClient();
        private WebChromeClient _chromeClient;
        private readonly PlainWebSettings _settings = new PlainWebSettings();

        public WebView(Context context)
            : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public string Url => _index >= 0 ? _history[_index] : null;

        public string OriginalUrl => Url;

        public string Title { get; private set; }

        public int Progress { get; private set; }

        public WebSettings Settings => _settings;

        public WebViewClient WebViewClient => _client;

        public WebChromeClient WebChromeClient => _chromeClient;

        public bool IsDestroyed { get; private set; }

        /// <summary>The loaded URLs, oldest first (stand-in: for printing and tests).</summary>
        public IReadOnlyList<string> History => _history;

        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();

        public void SetWebChromeClient(WebChromeClient client) => _chromeClient = client;

        public void LoadUrl(string url) => Navigate(url, false, null);

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => LoadUrl(url);

        public void LoadData(string data, string mimeType, string encoding) => Navigate("data:" + mimeType + "," + data, false, null);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Navigate(baseUrl ?? "about:blank", false, null);

        public void PostUrl(string url, byte[] postData) => LoadUrl(url);

        /// <summary>A navigation the page starts (a link tapped): ShouldOverrideUrlLoading decides, then the load runs; stand-in for the device.</summary>
        public void NavigateByUser(string url) => Navigate(url, true, null);

        public bool CanGoBack() => _index > 0;

        public bool CanGoForward() => _index >= 0 && _index < _history.Count - 1;

        public bool CanGoBackOrForward(int steps) => _index + steps >= 0 && _index + steps < _history.Count;

        public void GoBack()
        {
            if (CanGoBack())
            {
                Navigate(null, false, _index - 1);
            }
        }

        public void GoForward()
        {
            if (CanGoForward())
            {
                Navigate(null, false, _index + 1);
            }
        }

        public void Reload()
        {
            if (_index >= 0)
            {
                Navigate(null, false, _index);
            }
        }

        public void StopLoading()
        {
        }

        public void ClearHistory()
        {
            if (_index >= 0)
            {
                var current = _history[_index];
                _history.Clear();
                _history.Add(current);
                _index = 0;
            }
        }

        public void ClearCache(bool includeDiskFiles)
        {
        }

        public void ClearFormData()
        {
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        public void PauseTimers()
        {
        }

        public void ResumeTimers()
        {
        }

        public void Destroy() => IsDestroyed = true;

        public void AddJavascriptInterface(Java.Lang.Object @object, string name)
        {
        }

        public void RemoveJavascriptInterface(string name)
        {
        }

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            if (resultCallback != null)
            {
                AndroidHost.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null")));
            }
        }

        public static void SetWebContentsDebuggingEnabled(bool enabled)
        {
        }

        private void Navigate(string url, bool byUser, int? historyIndex)
        {
            AndroidHost.Post(() =>
            {
                if (IsDestroyed)
                {
                    return;
                }
                var isHistory = historyIndex.HasValue;
                var target = isHistory ? _history[historyIndex.Value] : url;
                if (!isHistory)
                {
                    var request = new WebResourceRequest(target, byUser);
                    var overridden = AndroidHost.SdkInt >= 24 ? _client.ShouldOverrideUrlLoading(this, request) : _client.ShouldOverrideUrlLoading(this, target);
                    if (overridden)
                    {
                        return;
                    }
                }
                var isReload = isHistory && historyIndex.Value == _index;
                if (isHistory)
                {
                    _index = historyIndex.Value;
                }
                else
                {
                    if (_index < _history.Count - 1)
                    {
                        _history.RemoveRange(_index + 1, _history.Count - _index - 1);
                    }
                    _history.Add(target);
                    _index = _history.Count - 1;
                }
                Progress = 10;
                _client.OnPageStarted(this, target, null);
                if (AndroidHost.SdkInt >= 21)
                {
                    _client.ShouldInterceptRequest(this, new WebResourceRequest(target, byUser));
                }
                else
                {
                    _client.ShouldInterceptRequest(this, target);
                }
                _client.OnLoadResource(this, target);
                _client.DoUpdateVisitedHistory(this, target, isReload);
                if (AndroidHost.SdkInt >= 23)
                {
                    _client.OnPageCommitVisible(this, target);
                }
                Progress = 100;
                _chromeClient?.OnProgressChanged(this, 100);
                _client.OnPageFinished(this, target);
            });
        }
    }

    /// <summary>The app's cookies (none kept).</summary>
    public class CookieManager : Java.Lang.Object
    {
        private static readonly CookieManager _instance = new CookieManager();
        private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

        public static CookieManager Instance => _instance;

        public void SetAcceptCookie(bool accept)
        {
        }

        public void SetCookie(string url, string value) => _cookies[url] = value;

        public string GetCookie(string url) => _cookies.TryGetValue(url, out var value) ? value : null;

        public void RemoveAllCookies(IValueCallback callback)
        {
            _cookies.Clear();
            if (callback != null)
            {
                AndroidHost.Post(() => callback.OnReceiveValue(new Java.Lang.Boolean(true)));
            }
        }

        public void RemoveAllCookie() => _cookies.Clear();

        public void RemoveSessionCookies(IValueCallback callback) => RemoveAllCookies(callback);

        public void Flush()
        {
        }
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
        public string Url { get; set; }
        public int PrimaryError { get; set; }
    }
}
