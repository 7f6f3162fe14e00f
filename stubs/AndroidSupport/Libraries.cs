// Stand-in for the third-party Android libraries the app uses: Lottie (plays nothing), card.io (returns the card the host set), Picasso (blank image, success callback), Plugin.CurrentActivity, Plugin.Permissions, Xamarin.Essentials.Platform, Firebase Analytics, Raygun and App Center (record and log what they are given).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Com.Airbnb.Lottie
{
    /// <summary>An animation view; playing does nothing but set IsAnimating.</summary>
    public class LottieAnimationView : Android.Support.V7.Widget.AppCompatImageView
    {
        public LottieAnimationView(Context context) : base(context) { }
        public LottieAnimationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LottieAnimationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected LottieAnimationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsAnimating { get; private set; }

        public bool Loop { get; set; }

        public float Progress { get; set; }

        public void PlayAnimation()
        {
            IsAnimating = true;
        }

        public void PauseAnimation()
        {
            IsAnimating = false;
        }

        public void CancelAnimation()
        {
            IsAnimating = false;
        }

        public void SetAnimation(string assetName)
        {
        }

        public void SetAnimation(int rawRes)
        {
        }
    }
}

namespace Card.IO
{
    /// <summary>A scanned card.</summary>
    public class CreditCard : Java.Lang.Object, IParcelable
    {
        public CreditCard()
        {
        }

        public CreditCard(string number, int expiryMonth, int expiryYear, string cvv, string postalCode)
        {
            CardNumber = number;
            ExpiryMonth = expiryMonth;
            ExpiryYear = expiryYear;
            Cvv = cvv;
            PostalCode = postalCode;
        }

        protected CreditCard(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public string CardNumber { get; set; }

        public string Cvv { get; set; }

        public int ExpiryMonth { get; set; }

        public int ExpiryYear { get; set; }

        public string PostalCode { get; set; }

        public string RedactedCardNumber => CardNumber == null || CardNumber.Length <= 4 ? CardNumber : new string('\u2022', CardNumber.Length - 4) + CardNumber.Substring(CardNumber.Length - 4);

        public override string ToString()
        {
            return "CreditCard(" + RedactedCardNumber + " " + ExpiryMonth + "/" + ExpiryYear + ")";
        }
    }

    /// <summary>
    /// The card scanner. Started for a result, it finishes at once: with Result.Ok and the card in
    /// ExtraScanResult when the host has set <see cref="NextScannedCard"/> (which is then cleared),
    /// otherwise with Result.Canceled.
    /// </summary>
    public class CardIOActivity : Activity
    {
        public const string ExtraScanResult = "io.card.payment.scanResult";
        public const string ExtraRequireExpiry = "io.card.payment.requireExpiry";
        public const string ExtraRequireCvv = "io.card.payment.requireCVV";
        public const string ExtraRequirePostalCode = "io.card.payment.requirePostalCode";
        public const string ExtraHideLogo = "io.card.payment.hideLogo";
        public const string ExtraSuppressManual = "io.card.payment.suppressManual";
        public const string ExtraKeepApplicationTheme = "io.card.payment.keepApplicationTheme";
        public const string ExtraScanExpiry = "io.card.payment.scanExpiry";
        public const string ExtraSuppressConfirmation = "io.card.payment.suppressConfirmation";
        public const string ExtraUsePaypalActionbarIcon = "io.card.payment.intentSenderIsPayPal";

        /// <summary>The card the camera sees at the next scan (set by the device's `card` command); null cancels the scan.</summary>
        public static CreditCard NextScannedCard { get; set; }

        public CardIOActivity()
        {
        }

        protected CardIOActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public static bool CanReadCardWithCamera()
        {
            return true;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var card = NextScannedCard;
            NextScannedCard = null;
            if (card != null)
            {
                var data = new Intent();
                data.PutExtra(ExtraScanResult, card);
                SetResult(Android.App.Result.Ok, data);
            }
            else
            {
                SetResult(Android.App.Result.Canceled);
            }
            Finish();
        }
    }
}

namespace Square.Picasso
{
    /// <summary>Image loader: every load "succeeds" with a blank image.</summary>
    public class Picasso : Java.Lang.Object
    {
        private static Picasso _singleton;

        private Picasso(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static Picasso With(Context context)
        {
            return _singleton ?? (_singleton = new Picasso(context?.ApplicationContext ?? context));
        }

        public static Picasso Get()
        {
            return _singleton ?? (_singleton = new Picasso(Application.Context));
        }

        public RequestCreator Load(string path)
        {
            return new RequestCreator(path);
        }

        public RequestCreator Load(int resourceId)
        {
            return new RequestCreator("resource:" + resourceId);
        }

        public void CancelRequest(ImageView view)
        {
        }
    }

    public interface ICallback : IJavaObject
    {
        void OnSuccess();

        void OnError();
    }

    /// <summary>One image request.</summary>
    public class RequestCreator : Java.Lang.Object
    {
        internal RequestCreator(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public RequestCreator NoFade() => this;
        public RequestCreator Fit() => this;
        public RequestCreator CenterCrop() => this;
        public RequestCreator CenterInside() => this;
        public RequestCreator Resize(int targetWidth, int targetHeight) => this;
        public RequestCreator Placeholder(int placeholderResId) => this;
        public RequestCreator Placeholder(Drawable placeholder) => this;
        public RequestCreator Error(int errorResId) => this;
        public RequestCreator Error(Drawable error) => this;

        public void Into(ImageView target)
        {
            Into(target, null, null);
        }

        public void Into(ImageView target, ICallback callback)
        {
            Into(target, callback == null ? (Action)null : callback.OnSuccess, callback == null ? (Action)null : callback.OnError);
        }

        public void Into(ImageView target, Action onSuccess, Action onError)
        {
            AndroidHost.Post(() =>
            {
                target.SetImageDrawable(new ColorDrawable(Color.Transparent));
                onSuccess?.Invoke();
            });
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }

        void Init(Application application);

        void Init(Activity activity, Bundle bundle);
    }

    /// <summary>Tracks the current activity through the application's activity lifecycle callbacks.</summary>
    public static class CrossCurrentActivity
    {
        private static readonly Lazy<ICurrentActivity> _implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

        public static ICurrentActivity Current => _implementation.Value;

        public static bool IsSupported => true;
    }

    public class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
    {
        private WeakReference<Activity> _activity;
        private Application _application;

        public Activity Activity
        {
            get { return _activity != null && _activity.TryGetTarget(out var activity) ? activity : null; }
            set { _activity = value == null ? null : new WeakReference<Activity>(value); }
        }

        public Context AppContext => _application ?? Application.Context;

        public void Init(Application application)
        {
            if (_application == application)
            {
                return;
            }
            _application = application;
            application.RegisterActivityLifecycleCallbacks(this);
        }

        public void Init(Activity activity, Bundle bundle)
        {
            Init(activity.Application);
            Activity = activity;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityDestroyed(Activity activity) { }
        public void OnActivityPaused(Activity activity) => Activity = activity;
        public void OnActivityResumed(Activity activity) => Activity = activity;
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityStarted(Activity activity) => Activity = activity;
        public void OnActivityStopped(Activity activity) { }
    }
}

namespace Plugin.Permissions
{
    /// <summary>Permission requests are granted by the host; results are only recorded.</summary>
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}

namespace Xamarin.Essentials
{
    /// <summary>Essentials' Android entry points; only keeps the activity.</summary>
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static Context AppContext => Application.Context;

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        public static void Init(Application application)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}

namespace Firebase.Analytics
{
    /// <summary>Analytics: every call is recorded in <see cref="Logged"/> and written as one line to standard error.</summary>
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static FirebaseAnalytics _instance;

        private FirebaseAnalytics()
        {
        }

        /// <summary>What the app logged, one line per call.</summary>
        public static List<string> Logged { get; } = new List<string>();

        public static FirebaseAnalytics GetInstance(Context context)
        {
            return _instance ?? (_instance = new FirebaseAnalytics());
        }

        public void LogEvent(string name, Bundle parameters)
        {
            Record("event " + name + Describe(parameters));
        }

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
        {
            Record("screen " + screenName + (screenClassOverride == null ? string.Empty : " (" + screenClassOverride + ")"));
        }

        public void SetUserId(string id)
        {
            Record("user " + id);
        }

        public void SetUserProperty(string name, string value)
        {
            Record("user-property " + name + "=" + value);
        }

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        private static string Describe(Bundle bundle)
        {
            if (bundle == null)
            {
                return string.Empty;
            }
            var parts = bundle.KeySet().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + bundle.Get(k));
            return " {" + string.Join(", ", parts) + "}";
        }

        private static void Record(string line)
        {
            lock (Logged)
            {
                Logged.Add(line);
            }
            Console.Error.WriteLine("[firebase] " + line);
        }

        public class Event
        {
            public const string AddPaymentInfo = "add_payment_info";
            public const string AddToCart = "add_to_cart";
            public const string BeginCheckout = "begin_checkout";
            public const string EcommercePurchase = "ecommerce_purchase";
            public const string Login = "login";
            public const string Search = "search";
            public const string SelectContent = "select_content";
            public const string SignUp = "sign_up";
            public const string ViewItem = "view_item";
        }

        public class Param
        {
            public const string Coupon = "coupon";
            public const string Currency = "currency";
            public const string ItemCategory = "item_category";
            public const string ItemId = "item_id";
            public const string ItemName = "item_name";
            public const string Items = "items";
            public const string Price = "price";
            public const string Quantity = "quantity";
            public const string Tax = "tax";
            public const string TransactionId = "transaction_id";
            public const string Value = "value";
        }
    }
}

namespace Mindscape.Raygun4Net
{
    public enum RaygunPulseEventType
    {
        ViewLoaded,
        NetworkCall,
    }

    /// <summary>Crash reporting: what it is sent is recorded in <see cref="Sent"/> and written as one line to standard error.</summary>
    public class RaygunClient
    {
        private static RaygunClient _current;

        public RaygunClient(string apiKey)
        {
            ApiKey = apiKey;
        }

        public static RaygunClient Current => _current ?? (_current = new RaygunClient(string.Empty));

        public string ApiKey { get; }

        public string User { get; set; }

        public string ApplicationVersion { get; set; }

        public static List<string> Sent { get; } = new List<string>();

        public static RaygunClient Initialize(string apiKey)
        {
            _current = new RaygunClient(apiKey);
            return _current;
        }

        public static void Attach(string apiKey)
        {
            Initialize(apiKey);
        }

        public void AttachPulse(Activity mainActivity)
        {
            Record("pulse attached to " + mainActivity?.GetType().Name);
        }

        public void SendPulseTimingEvent(RaygunPulseEventType eventType, string name, long milliseconds)
        {
            Record("pulse " + eventType + " " + name + " " + milliseconds + "ms");
        }

        public void Send(Exception exception)
        {
            Record("error " + exception?.GetType().Name + ": " + exception?.Message);
        }

        public void SendInBackground(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            Record("error " + exception?.GetType().Name + ": " + exception?.Message
                + (tags == null || tags.Count == 0 ? string.Empty : " tags=[" + string.Join(",", tags) + "]"));
        }

        private static void Record(string line)
        {
            lock (Sent)
            {
                Sent.Add(line);
            }
            Console.Error.WriteLine("[raygun] " + line);
        }
    }
}

namespace Microsoft.AppCenter
{
    /// <summary>App Center: Start is recorded in <see cref="Started"/> and written as one line to standard error.</summary>
    public static class AppCenter
    {
        public static List<string> Started { get; } = new List<string>();

        public static void Start(string appSecret, params Type[] services)
        {
            var line = "start " + string.Join(",", (services ?? Array.Empty<Type>()).Select(t => t.Name));
            lock (Started)
            {
                Started.Add(line);
            }
            Console.Error.WriteLine("[appcenter] " + line);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>App Center analytics: tracked events are written as one line to standard error.</summary>
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("[appcenter] event " + name + (properties == null ? string.Empty : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}"));
        }
    }
}
