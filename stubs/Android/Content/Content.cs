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
    public abstract class Context : Java.Lang.Object
    {
        public const string AccessibilityService = "accessibility";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract Context ApplicationContext { get; }
        public abstract AssetManager Assets { get; }
        public abstract ContentResolver ContentResolver { get; }
        public abstract Java.IO.File FilesDir { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }
        public abstract Resources.Theme Theme { get; }
        public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void SetTheme(int resid);
        public abstract void StartActivity(Intent intent);
        public string GetString(int resId) => Resources.GetString(resId);
        public TypedArray ObtainStyledAttributes(int resid, int[] attrs) => Theme.ObtainStyledAttributes(resid, attrs);
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes);
    }
    public class ContextWrapper : Context
    {
        private Context _base;
        public ContextWrapper(Context @base) => _base = @base;
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context BaseContext => _base;
        protected virtual void AttachBaseContext(Context @base)
        {
            if (_base != null) { throw new Java.Lang.IllegalStateException("Base context already set"); }
            _base = @base;
        }
        internal void AttachBaseContextInternal(Context @base) => AttachBaseContext(@base);
        /// <summary>
        /// Before a base is attached, every delegated member throws IllegalStateException here.
        /// Android's ContextWrapper fails with a NullPointerException instead.
        /// </summary>
        private Context Base => _base ?? throw new Java.Lang.IllegalStateException("Base context not attached yet");
        public override Context ApplicationContext => Base.ApplicationContext;
        public override AssetManager Assets => Base.Assets;
        public override ContentResolver ContentResolver => Base.ContentResolver;
        public override Java.IO.File FilesDir => Base.FilesDir;
        public override PackageManager PackageManager => Base.PackageManager;
        public override string PackageName => Base.PackageName;
        public override Resources Resources => Base.Resources;
        public override Resources.Theme Theme => Base.Theme;
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Base.GetSharedPreferences(name, mode);
        public override Java.Lang.Object GetSystemService(string name) => Base.GetSystemService(name);
        public override void SetTheme(int resid) => Base.SetTheme(resid);
        public override void StartActivity(Intent intent) => Base.StartActivity(intent);
    }
    public class ContentResolver : Java.Lang.Object { }
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            PackageName = context?.PackageName;
            Type = type;
        }
        public string PackageName { get; }
        public Type Type { get; }
        /// <summary>
        /// ClassName is never set in this stub, so ToString falls back to the type's full name.
        /// Android's ComponentName holds the class name, and its toString wraps the text in
        /// ComponentInfo{...}.
        /// </summary>
        public string ClassName { get; private set; }
        public override string ToString() => (PackageName ?? string.Empty) + "/" + (ClassName ?? Type?.FullName);
    }
    public enum FileCreationMode
    {
        Private = 0,
    }
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 268435456,
    }
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        private readonly Bundle _extras = new Bundle();
        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }
        public Intent(Context packageContext, Type type) => Component = new ComponentName(packageContext, type);
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public string Type { get; set; }
        public List<string> Categories { get; } = new List<string>();
        /// <summary>
        /// Extras is never null and hands out the live bundle here. Android's Intent returns null
        /// when no extra was put, and otherwise returns a copy.
        /// </summary>
        public Bundle Extras => _extras;
        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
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
        public Intent PutExtra(string name, string value) { _extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { _extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, bool value) { _extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { _extras.PutParcelable(name, value); return this; }
        public Intent PutExtra(string name, Java.IO.ISerializable value) { _extras.PutSerializable(name, value); return this; }
        public bool HasExtra(string name) => _extras.ContainsKey(name);
        public string GetStringExtra(string name) => _extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);
        public IParcelable GetParcelableExtra(string name) => _extras.GetParcelable(name);
        public Java.IO.ISerializable GetSerializableExtra(string name) => _extras.GetSerializable(name);
        /// <summary>
        /// Only action, data and component appear here. Android's Intent text also lists
        /// categories, flags and other fields when they are set.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) { parts.Add("act=" + Action); }
            if (Data != null) { parts.Add("dat=" + Data); }
            if (Component != null) { parts.Add("cmp=" + Component); }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }
    public interface IDialogInterface : IJavaObject
    {
    }
    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }
    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }
    public enum DialogButtonType
    {
        Negative = -2,
        Neutral = -3,
        Positive = -1,
    }
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }
    public interface ISharedPreferences : IJavaObject
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
    }
    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
    }
}
