// Stand-in for Mono.Android's Android.Content: Context, ContextWrapper, Intent, shared preferences, dialog interfaces.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
    /// <summary>Access to the app's resources, files, preferences and system services.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string WindowService = "window";
        public const string ConnectivityService = "connectivity";
        public const string ClipboardService = "clipboard";
        public const string VibratorService = "vibrator";
        public const string TelephonyService = "phone";
        public const string NotificationService = "notification";
        public const string AudioService = "audio";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract Context ApplicationContext { get; }
        public abstract AssetManager Assets { get; }
        public abstract ContentResolver ContentResolver { get; }
        public abstract Java.IO.File FilesDir { get; }
        public abstract Java.IO.File CacheDir { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }
        public abstract Resources.Theme Theme { get; }
        public abstract ClassLoader ClassLoader { get; }

        public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void SetTheme(int resid);
        public abstract void StartActivity(Intent intent);
        public abstract Java.IO.File GetDir(string name, FileCreationMode mode);

        public virtual void StartActivity(Intent intent, Bundle options) => StartActivity(intent);

        public virtual void SendBroadcast(Intent intent)
        {
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Java.Lang.ICharSequence GetText(int resId) => new Java.Lang.String(Resources.GetString(resId));

        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public TypedArray ObtainStyledAttributes(int[] attrs) => Theme.ObtainStyledAttributes(attrs);

        public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => Theme.ObtainStyledAttributes(resid, attrs);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes);
    }

    /// <summary>Hands every call to a base context (set by the constructor or AttachBaseContext).</summary>
    public class ContextWrapper : Context
    {
        private Context _base;

        public ContextWrapper(Context @base)
        {
            _base = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Context BaseContext => _base;

        protected virtual void AttachBaseContext(Context @base)
        {
            if (_base != null)
            {
                throw new Java.Lang.IllegalStateException("Base context already set");
            }
            _base = @base;
        }

        /// <summary>Host side: attaches the base context (calls the overridable AttachBaseContext).</summary>
        internal void AttachBaseContextInternal(Context @base) => AttachBaseContext(@base);

        private Context Base => _base ?? throw new Java.Lang.IllegalStateException("Base context not attached yet");

        public override Context ApplicationContext => Base.ApplicationContext;
        public override AssetManager Assets => Base.Assets;
        public override ContentResolver ContentResolver => Base.ContentResolver;
        public override Java.IO.File FilesDir => Base.FilesDir;
        public override Java.IO.File CacheDir => Base.CacheDir;
        public override PackageManager PackageManager => Base.PackageManager;
        public override string PackageName => Base.PackageName;
        public override Resources Resources => Base.Resources;
        public override Resources.Theme Theme => Base.Theme;
        public override ClassLoader ClassLoader => Base.ClassLoader;
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Base.GetSharedPreferences(name, mode);
        public override Java.Lang.Object GetSystemService(string name) => Base.GetSystemService(name);
        public override void SetTheme(int resid) => Base.SetTheme(resid);
        public override void StartActivity(Intent intent) => Base.StartActivity(intent);
        public override Java.IO.File GetDir(string name, FileCreationMode mode) => Base.GetDir(name, mode);
    }

    public class ClassLoader : Java.Lang.Object
    {
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            PackageName = context?.PackageName;
            Type = type;
        }

        public ComponentName(string package, string className)
        {
            PackageName = package;
            ClassName = className;
        }

        public string PackageName { get; }
        public Type Type { get; }
        public string ClassName { get; private set; }

        public override string ToString() => (PackageName ?? string.Empty) + "/" + (ClassName ?? Type?.FullName);
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
        MultiProcess = 4,
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
        ClearTop = 67108864,
        SingleTop = 536870912,
        NoHistory = 1073741824,
        ClearTask = 32768,
    }

    /// <summary>An operation to perform: action, data URI, target class, extras, categories.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        private readonly Bundle _extras = new Bundle();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent other)
        {
            if (other != null)
            {
                Action = other.Action;
                Data = other.Data;
                Component = other.Component;
                Flags = other.Flags;
                Type = other.Type;
                _extras.PutAll(other._extras);
                Categories.AddRange(other.Categories);
            }
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public string Type { get; set; }
        public List<string> Categories { get; } = new List<string>();
        public Bundle Extras => _extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
            return this;
        }

        public Intent PutExtra(string name, string value) { _extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { _extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { _extras.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { _extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { _extras.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, float value) { _extras.PutFloat(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { _extras.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { _extras.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { _extras.PutParcelable(name, value); return this; }
        public Intent PutExtra(string name, Java.IO.ISerializable value) { _extras.PutSerializable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { _extras.PutAll(extras); return this; }

        public bool HasExtra(string name) => _extras.ContainsKey(name);
        public string GetStringExtra(string name) => _extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetBoolean(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => _extras.GetDouble(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => _extras.GetStringArray(name);
        public Bundle GetBundleExtra(string name) => _extras.GetBundle(name);
        public IParcelable GetParcelableExtra(string name) => _extras.GetParcelable(name);
        public Java.IO.ISerializable GetSerializableExtra(string name) => _extras.GetSerializable(name);

        public static Intent CreateChooser(Intent target, string title) => target;

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null)
            {
                parts.Add("act=" + Action);
            }
            if (Data != null)
            {
                parts.Add("dat=" + Data);
            }
            if (Component != null)
            {
                parts.Add("cmp=" + Component);
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException()
        {
        }

        public ActivityNotFoundException(string message)
            : base(message)
        {
        }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnShowListener : IJavaObject
    {
        void OnShow(IDialogInterface dialog);
    }

    public enum DialogButtonType
    {
        Negative = -2,
        Neutral = -3,
        Positive = -1,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface ISharedPreferences : IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        ICollection<string> GetStringSet(string key, ICollection<string> defValues);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
        ISharedPreferencesEditor Remove(string key);
    }
}
