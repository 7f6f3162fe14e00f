// Stand-in for the third-party Android libraries the app uses: Lottie (plays nothing), card.io (returns the card the host set), Picasso (blank image, success callback), Plugin.CurrentActivity, Plugin.Permissions (asks on the current activity, completed by the results it forwards), Xamarin.Essentials.Platform, Firebase Analytics, Raygun and App Center (record what they are given, one line each to standard error).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
    public class LottieAnimationView : Android.Support.V7.Widget.AppCompatImageView
    {
        public LottieAnimationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected LottieAnimationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsAnimating { get; private set; }
        /// <summary>
        /// IsAnimating stays true from here on, while in Lottie it turns false when a non-looping
        /// animation ends.
        /// </summary>
        public void PlayAnimation() => IsAnimating = true;
    }
}

namespace Card.IO
{
    public class CreditCard : Java.Lang.Object, IParcelable
    {
        public CreditCard(string number, int expiryMonth, int expiryYear, string cvv, string postalCode)
        {
            CardNumber = number;
            ExpiryMonth = expiryMonth;
            ExpiryYear = expiryYear;
            Cvv = cvv;
            PostalCode = postalCode;
        }

        protected CreditCard(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string CardNumber { get; set; }
        public string Cvv { get; set; }
        public int ExpiryMonth { get; set; }
        public int ExpiryYear { get; set; }
        public string PostalCode { get; set; }
    }

    /// <summary>
    /// The card scanner: finishes at once with Ok and NextScannedCard in ExtraScanResult (then cleared), or Canceled when none is set.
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

        public static CreditCard NextScannedCard { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var card = NextScannedCard;
            NextScannedCard = null;
            if (card != null)
            {
                SetResult(Android.App.Result.Ok, new Intent().PutExtra(ExtraScanResult, card));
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
    public class Picasso : Java.Lang.Object
    {
        private static readonly Picasso _singleton = new Picasso();

        public static Picasso With(Context context) => _singleton;
        public RequestCreator Load(string path) => new RequestCreator();
    }

    /// <summary>
    /// An image request: Into sets a blank image and calls the success callback on the main queue.
    /// </summary>
    public class RequestCreator : Java.Lang.Object
    {
        public RequestCreator NoFade() => this;
        public void Into(ImageView target) => Into(target, null, null);

        public void Into(ImageView target, Action onSuccess, Action onError) => AndroidHost.Post(() =>
        {
            target.SetImageDrawable(new ColorDrawable(Color.Transparent));
            onSuccess?.Invoke();
        });
    }
}

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    /// <summary>
    /// Tracks the current activity through the application's activity lifecycle callbacks.
    /// </summary>
    public class CurrentActivityImplementation : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public Activity Activity { get; set; }

        public void Init(Application application) => application.RegisterActivityLifecycleCallbacks(this);
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityDestroyed(Activity activity) => Activity = Activity == activity ? null : Activity;
        public void OnActivityPaused(Activity activity) { }
        public void OnActivityResumed(Activity activity) => Activity = activity;
        public void OnActivityStarted(Activity activity) => Activity = activity;
        public void OnActivityStopped(Activity activity) { }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location,
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    /// <summary>
    /// Hands a request to the current activity; the results the activity forwards complete it.
    /// </summary>
    public class PermissionsImplementation
    {
        private const int PermissionCode = 25;
        private TaskCompletionSource<Dictionary<Abstractions.Permission, PermissionStatus>> _pending;
        private Abstractions.Permission[] _requested;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Abstractions.Permission permission) =>
            Task.FromResult(Status(permission, name => Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Application.Context, name)));

        public Task<Dictionary<Abstractions.Permission, PermissionStatus>> RequestPermissionsAsync(params Abstractions.Permission[] permissions)
        {
            _requested = permissions;
            var pending = _pending = new TaskCompletionSource<Dictionary<Abstractions.Permission, PermissionStatus>>();
            // A dialog is asked for even when every permission is already granted, while the
            // plugin checks first and returns at once when nothing is left to ask.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RequestPermissions(permissions.SelectMany(Names).ToArray(), PermissionCode);
            return pending.Task;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            var pending = _pending;
            if (requestCode != PermissionCode || pending == null)
            {
                return;
            }
            _pending = null;
            var answers = permissions.Zip(grantResults).ToDictionary(a => a.First, a => a.Second);
            pending.SetResult(_requested.ToDictionary(p => p, p => Status(p, name => answers.TryGetValue(name, out var answer) ? answer : Android.Content.PM.Permission.Denied)));
        }

        // Granted when each of its Android permissions is.
        private static PermissionStatus Status(Abstractions.Permission permission, Func<string, Android.Content.PM.Permission> answer) =>
            Names(permission).All(name => answer(name) == Android.Content.PM.Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;

        private static string[] Names(Abstractions.Permission permission) => permission == Abstractions.Permission.Location
            ? new[] { Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation }
            : new string[0];
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }
        /// <summary>
        /// Only the given activity is kept, while Xamarin.Essentials also listens to the
        /// application's activity lifecycle so that CurrentActivity follows later activities.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

        public static List<string> Logged { get; } = new List<string>();
        public static FirebaseAnalytics GetInstance(Context context) => _instance;
        public void LogEvent(string name, Bundle parameters) => Record("event " + name + (parameters == null ? "" : " {" + string.Join(", ", parameters.KeySet().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + parameters.Get(k))) + "}"));
        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride) => Record("screen " + screenName);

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
            public const string AddToCart = "add_to_cart", EcommercePurchase = "ecommerce_purchase";
        }

        public class Param
        {
            public const string Coupon = "coupon", Currency = "currency", ItemCategory = "item_category", ItemId = "item_id", ItemName = "item_name", Items = "items",
                Price = "price", Quantity = "quantity", Tax = "tax", TransactionId = "transaction_id", Value = "value";
        }
    }
}

namespace Mindscape.Raygun4Net
{
    public enum RaygunPulseEventType
    {
        ViewLoaded,
    }

    public class RaygunClient
    {
        public static RaygunClient Current { get; } = new RaygunClient();
        public static List<string> Sent { get; } = new List<string>();
        public void AttachPulse(Activity mainActivity) => Record("pulse attached to " + mainActivity?.GetType().Name);
        public void SendPulseTimingEvent(RaygunPulseEventType eventType, string name, long milliseconds) => Record("pulse " + eventType + " " + name + " " + milliseconds + "ms");
        public void SendInBackground(Exception exception, IList<string> tags, IDictionary userCustomData) => Record("error " + exception?.GetType().Name + ": " + exception?.Message + (tags == null ? "" : " [" + string.Join(",", tags) + "]"));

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
    public static class AppCenter
    {
        public static List<string> Started { get; } = new List<string>();

        public static void Start(string appSecret, params Type[] services)
        {
            // The app secret is neither checked nor recorded here, while App Center uses it to tie
            // the started services to an app.
            var line = "start " + string.Join(",", services.Select(t => t.Name));
            Started.Add(line);
            Console.Error.WriteLine("[appcenter] " + line);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
