// Stand-in for Mono.Android's Android.App: Application, Activity (lifecycle driven by the host), attributes, main-thread SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using Action = System.Action;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    /// <summary>Posts to the host's main queue; Send runs at once on the main thread, else waits for the queue.</summary>
    public sealed class MainThreadSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (AndroidHost.IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                AndroidHost.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>The app's application object; Application.Context is the running one.</summary>
    public class Application : ContextWrapper
    {
        private static Application _current;
        private static Context _fallback;
        private readonly List<IActivityLifecycleCallbacks> _lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
            : base(null)
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>The application context (before an application exists: a bare context on the host's folders).</summary>
        public static Context Context
        {
            get
            {
                if (_current != null)
                {
                    return _current;
                }
                return _fallback ?? (_fallback = new ContextImpl(null));
            }
        }

        public static SynchronizationContext SynchronizationContext { get; } = new MainThreadSynchronizationContext();

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnTrimMemory(TrimMemory level)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_lifecycleCallbacks)
            {
                _lifecycleCallbacks.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_lifecycleCallbacks)
            {
                _lifecycleCallbacks.Remove(callback);
            }
        }

        internal void DispatchLifecycle(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_lifecycleCallbacks)
            {
                callbacks = _lifecycleCallbacks.ToArray();
            }
            foreach (var callback in callbacks)
            {
                call(callback);
            }
        }

        /// <summary>Host side: makes this the running application with a fresh base context.</summary>
        internal void AttachAsCurrent()
        {
            var impl = new ContextImpl(this);
            impl.SetOuterContext(this);
            AttachBaseContextInternal(impl);
            _current = this;
        }

        internal static Application Current => _current;

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        internal static void ResetForHost()
        {
            _current = null;
            _fallback = null;
            ContextImpl.ResetShared();
        }
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    /// <summary>An activity: window with content view, options menu, lifecycle methods the host calls through the Perform* members.</summary>
    public class Activity : ContextThemeWrapper, LayoutInflater.IFactory2
    {
        private PhoneWindow _window;
        private Menu _optionsMenu;
        private bool _menuDirty = true;
        private bool _menuRebuildPosted;
        private bool _createdPostCreate;
        private Bundle _savedState;
        private Intent _intent;
        private MenuInflater _menuInflater;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual Intent Intent
        {
            get => _intent;
            set => _intent = value;
        }

        public Application Application => Application.Current;

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        public bool IsChangingConfigurations => false;

        /// <summary>Lifecycle position (stand-in, for the device): created, started, resumed.</summary>
        public bool IsCreated { get; private set; }

        public bool IsStarted { get; private set; }

        public bool IsResumed { get; private set; }

        public virtual Window Window => _window ?? (_window = new PhoneWindow(this));

        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);

        public View CurrentFocus => Window.CurrentFocus;

        public LayoutInflater LayoutInflater => Window.LayoutInflater;

        public virtual MenuInflater MenuInflater => _menuInflater ?? (_menuInflater = new MenuInflater(this));

        public ComponentName ComponentName => new ComponentName(this, GetType());

        public ComponentName CallingActivity { get; internal set; }

        public string LocalClassName => GetType().Name;

        public Activity Parent => null;

        public bool HasWindowFocus => IsResumed;

        public Java.Lang.ICharSequence TitleFormatted { get; set; }

        public string Title
        {
            get => TitleFormatted?.ToString();
            set => TitleFormatted = value == null ? null : new Java.Lang.String(value);
        }

        public virtual ActionBar ActionBar => null;

        /// <summary>The result set by SetResult (code and data), read by the host when the activity finishes.</summary>
        public Result ResultCode { get; private set; } = Result.Canceled;

        public Intent ResultData { get; private set; }

        public int RequestedOrientationValue { get; private set; }

        public ScreenOrientation RequestedOrientation { get; set; }

        public void SetTitle(int titleId) => Title = Resources.GetString(titleId);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => Window.AddContentView(view, @params);

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id)
            where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action) => AndroidHost.RunOnMainThread(action);

        public void RunOnUiThread(Java.Lang.IRunnable action) => AndroidHost.RunOnMainThread(action.Run);

        public override void StartActivity(Intent intent) => StartActivityForResult(intent, -1);

        public override void StartActivity(Intent intent, Bundle options) => StartActivityForResult(intent, -1, options);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityLauncher.Start(this, intent, requestCode);

        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options) => StartActivityForResult(intent, requestCode);

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
            ResultData = null;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish() => IsFinishing = true;

        public void FinishAffinity() => Finish();

        public void FinishAndRemoveTask() => Finish();

        public bool MoveTaskToBack(bool nonRoot) => true;

        public virtual void Recreate()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = new Permission[permissions?.Length ?? 0];
            for (var i = 0; i < results.Length; i++)
            {
                results[i] = Permission.Granted;
            }
            AndroidHost.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        // ---- Options menu ----

        /// <summary>The options menu (built through OnCreatePanelMenu/OnPreparePanel when first read or after InvalidateOptionsMenu); for the device.</summary>
        public IMenu OptionsMenu
        {
            get
            {
                if (_menuDirty || _optionsMenu == null)
                {
                    RebuildOptionsMenu();
                }
                return _optionsMenu;
            }
        }

        public virtual void InvalidateOptionsMenu()
        {
            _menuDirty = true;
            if (!_menuRebuildPosted && IsCreated && !IsDestroyed)
            {
                _menuRebuildPosted = true;
                AndroidHost.Post(() =>
                {
                    _menuRebuildPosted = false;
                    if (_menuDirty && !IsDestroyed)
                    {
                        RebuildOptionsMenu();
                    }
                });
            }
        }

        /// <summary>Selects an options-menu item as a tap on it does (OnMenuItemSelected -> OnOptionsItemSelected); stand-in for the device.</summary>
        public bool PerformOptionsItemSelected(IMenuItem item) => OnMenuItemSelected(0, item);

        private void RebuildOptionsMenu()
        {
            _menuDirty = false;
            var menu = new Menu(this);
            menu.ItemClickHandler = item => OnMenuItemSelected(0, item);
            if (OnCreatePanelMenu(0, menu))
            {
                OnPreparePanel(0, null, menu);
            }
            _optionsMenu = menu;
        }

        public virtual bool OnCreatePanelMenu(int featureId, IMenu menu) => featureId == 0 && OnCreateOptionsMenu(menu);

        public virtual bool OnPreparePanel(int featureId, View view, IMenu menu) => OnPrepareOptionsMenu(menu) && menu.HasVisibleItems;

        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnOptionsMenuClosed(IMenu menu)
        {
        }

        public void OpenOptionsMenu()
        {
        }

        public void CloseOptionsMenu()
        {
        }

        // ---- Lifecycle (called by the host) ----

        /// <summary>Host: OnCreate(savedInstanceState).</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            _savedState = savedInstanceState;
            OnCreate(savedInstanceState);
            IsCreated = true;
            Application?.DispatchLifecycle(c => c.OnActivityCreated(this, savedInstanceState));
        }

        /// <summary>Host: OnStart (and OnPostCreate the first time).</summary>
        public void PerformStart()
        {
            OnStart();
            IsStarted = true;
            Application?.DispatchLifecycle(c => c.OnActivityStarted(this));
            if (!_createdPostCreate)
            {
                _createdPostCreate = true;
                OnPostCreate(_savedState);
            }
        }

        /// <summary>Host: OnRestart then OnStart.</summary>
        public void PerformRestart()
        {
            OnRestart();
            PerformStart();
        }

        /// <summary>Host: OnResume, OnPostResume; the window is attached (views get sizes, global layout fires) the first time.</summary>
        public void PerformResume()
        {
            OnResume();
            IsResumed = true;
            Application?.DispatchLifecycle(c => c.OnActivityResumed(this));
            OnPostResume();
            var window = (PhoneWindow)Window;
            if (!window.IsAttached)
            {
                var metrics = Resources.DisplayMetrics;
                window.Attach(metrics.WidthPixels, metrics.HeightPixels);
            }
            if (_menuDirty)
            {
                InvalidateOptionsMenu();
            }
        }

        /// <summary>Host: OnPause.</summary>
        public void PerformPause()
        {
            OnPause();
            IsResumed = false;
            Application?.DispatchLifecycle(c => c.OnActivityPaused(this));
        }

        /// <summary>Host: OnSaveInstanceState into a new bundle.</summary>
        public Bundle PerformSaveInstanceState()
        {
            var bundle = new Bundle();
            OnSaveInstanceState(bundle);
            Application?.DispatchLifecycle(c => c.OnActivitySaveInstanceState(this, bundle));
            return bundle;
        }

        /// <summary>Host: OnStop.</summary>
        public void PerformStop()
        {
            OnStop();
            IsStarted = false;
            Application?.DispatchLifecycle(c => c.OnActivityStopped(this));
        }

        /// <summary>Host: OnDestroy; the window is detached.</summary>
        public void PerformDestroy()
        {
            OnDestroy();
            IsDestroyed = true;
            ((PhoneWindow)Window).Detach();
            Application?.DispatchLifecycle(c => c.OnActivityDestroyed(this));
        }

        /// <summary>Host: OnNewIntent (a new intent for the running activity).</summary>
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        /// <summary>Host: OnActivityResult of an activity started for a result.</summary>
        public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        public virtual void OnUserInteraction()
        {
        }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e) => false;

        /// <summary>The window inflater's private factory (as in Android): null lets the inflater create the view; FragmentActivity handles &lt;fragment&gt; here.</summary>
        public virtual View OnCreateView(View parent, string name, Context context, Android.Util.IAttributeSet attrs) => OnCreateView(name, context, attrs);

        public virtual View OnCreateView(string name, Context context, Android.Util.IAttributeSet attrs) => null;

        public virtual bool DispatchKeyEvent(KeyEvent e) => Window.DecorView.DispatchKeyEvent(e);

        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev);

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

        public virtual bool OnTouchEvent(MotionEvent e) => false;
    }

    /// <summary>The framework action bar (unused by AppCompat apps; always absent here).</summary>
    public abstract class ActionBar : Java.Lang.Object
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public bool LargeHeap { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool SupportsRtl { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public string NetworkSecurityConfig { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool Exported { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool MainLauncher { get; set; }
        public string Name { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public bool AutoVerify { get; set; }
        public string[] Categories { get; set; }
        public string DataHost { get; set; }
        public string DataMimeType { get; set; }
        public string DataPath { get; set; }
        public string DataPathPattern { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataPort { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Resource { get; set; }
        public string Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute()
        {
        }

        public UsesPermissionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
