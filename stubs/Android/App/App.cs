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
                if (error != null) { throw error; }
            }
        }
    }
    public class Application : ContextWrapper
    {
        private static Application _current;
        private static Context _fallback;
        private readonly List<IActivityLifecycleCallbacks> _lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public static Context Context
        {
            get
            {
                if (_current != null) { return _current; }
                return _fallback ?? (_fallback = new ContextImpl(null));
            }
        }
        public static SynchronizationContext SynchronizationContext { get; } = new MainThreadSynchronizationContext();
        public override Context ApplicationContext => this;
        public virtual void OnCreate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_lifecycleCallbacks) { _lifecycleCallbacks.Add(callback); }
        }
        internal void DispatchLifecycle(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_lifecycleCallbacks) { callbacks = _lifecycleCallbacks.ToArray(); }
            foreach (var callback in callbacks) { call(callback); }
        }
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
        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual Intent Intent
        {
            get { return _intent; }
            set { _intent = value; }
        }
        public Application Application => Application.Current;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public bool IsCreated { get; private set; }
        public bool IsStarted { get; private set; }
        public bool IsResumed { get; private set; }
        public virtual Window Window => _window ?? (_window = new PhoneWindow(this));
        public LayoutInflater LayoutInflater => Window.LayoutInflater;
        public virtual MenuInflater MenuInflater => _menuInflater ?? (_menuInflater = new MenuInflater(this));
        /// <summary>
        /// Always null in this stub. Android returns the containing activity when the activity is
        /// embedded as a child.
        /// </summary>
        public Activity Parent => null;
        public Java.Lang.ICharSequence TitleFormatted { get; set; }
        public string Title
        {
            get { return TitleFormatted?.ToString(); }
            set { TitleFormatted = value == null ? null : new Java.Lang.String(value); }
        }
        public Result ResultCode { get; private set; } = Result.Canceled;
        public Intent ResultData { get; private set; }
        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual View FindViewById(int id) => Window.FindViewById(id);
        public T FindViewById<T>(int id)
            where T : View => (T)FindViewById(id);
        public void RunOnUiThread(Action action) => AndroidHost.RunOnMainThread(action);
        public override void StartActivity(Intent intent) => StartActivityForResult(intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => ActivityLauncher.Start(this, intent, requestCode);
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
        /// <summary>
        /// Here Finish only sets IsFinishing. On Android it also ends the activity, sends its
        /// result to the caller and leads on to destruction.
        /// </summary>
        public virtual void Finish() => IsFinishing = true;
        public virtual void OnBackPressed() => Finish();
        /// <summary>
        /// This stub asks the host for each permission at once and posts the result callback.
        /// Android shows a system dialog and calls back only after the user answers.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = new Permission[permissions?.Length ?? 0];
            for (var i = 0; i < results.Length; i++) { results[i] = AndroidHost.AskPermission(permissions[i]); }
            AndroidHost.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }
        public Permission CheckSelfPermission(string permission) => AndroidHost.CheckPermission(permission);
        public bool ShouldShowRequestPermissionRationale(string permission) => AndroidHost.WasRefused(permission);
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        // ---- Options menu ----
        public IMenu OptionsMenu
        {
            get
            {
                if (_menuDirty || _optionsMenu == null) { RebuildOptionsMenu(); }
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
                    if (_menuDirty && !IsDestroyed) { RebuildOptionsMenu(); }
                });
            }
        }
        public bool PerformOptionsItemSelected(IMenuItem item) => OnMenuItemSelected(0, item);
        private void RebuildOptionsMenu()
        {
            _menuDirty = false;
            var menu = new Menu(this);
            menu.ItemClickHandler = item => OnMenuItemSelected(0, item);
            if (OnCreatePanelMenu(0, menu)) { OnPreparePanel(0, null, menu); }
            _optionsMenu = menu;
        }
        public virtual bool OnCreatePanelMenu(int featureId, IMenu menu) => featureId == 0 && OnCreateOptionsMenu(menu);
        public virtual bool OnPreparePanel(int featureId, View view, IMenu menu) => OnPrepareOptionsMenu(menu) && menu.HasVisibleItems;
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        // ---- Lifecycle (called by the host) ----
        public void PerformCreate(Bundle savedInstanceState)
        {
            _savedState = savedInstanceState;
            OnCreate(savedInstanceState);
            IsCreated = true;
        }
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
        public void PerformRestart()
        {
            OnRestart();
            PerformStart();
        }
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
            if (_menuDirty) { InvalidateOptionsMenu(); }
        }
        public void PerformPause()
        {
            OnPause();
            IsResumed = false;
            Application?.DispatchLifecycle(c => c.OnActivityPaused(this));
        }
        public void PerformStop()
        {
            OnStop();
            IsStarted = false;
            Application?.DispatchLifecycle(c => c.OnActivityStopped(this));
        }
        public void PerformDestroy()
        {
            OnDestroy();
            IsDestroyed = true;
            ((PhoneWindow)Window).Detach();
            Application?.DispatchLifecycle(c => c.OnActivityDestroyed(this));
        }
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        // As on Android, the base OnCreate tells the lifecycle callbacks: the current activity is known from then on.
        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.DispatchLifecycle(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e) => false;
        public virtual View OnCreateView(View parent, string name, Context context, Android.Util.IAttributeSet attrs) => OnCreateView(name, context, attrs);
        public virtual View OnCreateView(string name, Context context, Android.Util.IAttributeSet attrs) => null;
    }
    /// <summary>
    /// Only a few of the properties of Mono.Android's ApplicationAttribute exist in this stub.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Icon { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
    }
    /// <summary>
    /// Only a few of the properties of Mono.Android's IntentFilterAttribute exist here. For
    /// example, it has no data host or path properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
    }
}
