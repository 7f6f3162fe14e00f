// Stand-in for the support library's android.support.v4.app.Fragment (Xamarin.Android.Support.Fragment): a plain state machine driven by its FragmentManager.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;

namespace Android.Support.V4.App
{
    using Animation = Android.Views.Animations.Animation;
    using View = Android.Views.View;

    /// <summary>
    /// A piece of an activity's UI with its own lifecycle. The owning FragmentManager moves it through
    /// its states; the lifecycle methods are called in Android's order.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        internal const int StateInitializing = 0;
        internal const int StateCreated = 1;
        internal const int StateActivityCreated = 2;
        internal const int StateStarted = 3;
        internal const int StateResumed = 4;

        internal int _state = StateInitializing;
        internal FragmentManager _manager;
        internal FragmentManager _childManager;
        internal int _containerId;
        internal int _backStackNesting;
        internal bool _added;
        internal bool _removing;
        internal bool _hidden;
        internal bool _inBackStackLimbo;
        internal ViewGroup _container;
        internal bool _pendingEnter;
        internal Java.Lang.Object _pendingEnterTransition;
        private bool _hasOptionsMenu;
        private bool _menuVisible = true;
        private bool _called;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public FragmentActivity Activity => _manager?.HostActivity;

        public Context Context => Activity;

        public Bundle Arguments { get; set; }

        public View View { get; internal set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public FragmentManager FragmentManager => _manager;

        public Fragment ParentFragment => _manager?.ParentFragment;

        public FragmentManager ChildFragmentManager
        {
            get
            {
                if (_childManager == null)
                {
                    _childManager = new FragmentManager(this);
                    _childManager.MoveHostState(_state);
                }
                return _childManager;
            }
        }

        public Resources Resources => Activity?.Resources;

        public bool IsAdded => _manager != null && _added;

        public bool IsRemoving => _removing;

        public bool IsHidden => _hidden;

        public bool IsDetached => false;

        public bool IsResumed => _state >= StateResumed;

        public bool IsVisible => IsAdded && !_hidden && View != null && View.Visibility == ViewStates.Visible;

        public bool IsInLayout => false;

        public bool RetainInstance { get; set; }

        public bool UserVisibleHint { get; set; } = true;

        public Java.Lang.Object EnterTransition { get; set; }

        public Java.Lang.Object ExitTransition { get; set; }

        public Java.Lang.Object ReenterTransition { get; set; }

        public Java.Lang.Object ReturnTransition { get; set; }

        public Java.Lang.Object SharedElementEnterTransition { get; set; }

        public Java.Lang.Object SharedElementReturnTransition { get; set; }

        public bool HasOptionsMenu
        {
            get { return _hasOptionsMenu; }
            set
            {
                if (_hasOptionsMenu == value)
                {
                    return;
                }
                _hasOptionsMenu = value;
                if (IsAdded && !_hidden)
                {
                    Activity?.InvalidateOptionsMenu();
                }
            }
        }

        public bool MenuVisibility => _menuVisible;

        public void SetHasOptionsMenu(bool hasMenu)
        {
            HasOptionsMenu = hasMenu;
        }

        public void SetMenuVisibility(bool menuVisible)
        {
            _menuVisible = menuVisible;
        }

        public Fragment TargetFragment { get; private set; }

        public int TargetRequestCode { get; private set; }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        public LayoutInflater LayoutInflater => OnGetLayoutInflater(null);

        public FragmentActivity RequireActivity()
        {
            return Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        }

        public Context RequireContext()
        {
            return RequireActivity();
        }

        public string GetString(int resId)
        {
            return RequireActivity().GetString(resId);
        }

        public void StartActivity(Intent intent)
        {
            RequireActivity().StartActivity(intent);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            RequireActivity().StartActivityFromFragment(this, intent, requestCode);
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            RequireActivity().RequestPermissionsFromFragment(this, permissions, requestCode);
        }

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            return false;
        }

        public virtual LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            return LayoutInflater.From(Activity);
        }

        public virtual void OnAttach(Context context)
        {
            _called = true;
            if (context is Activity activity)
            {
                OnAttach(activity);
            }
        }

        [Obsolete]
        public virtual void OnAttach(Activity activity)
        {
            _called = true;
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
            _called = true;
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
            _called = true;
        }

        public virtual void OnViewStateRestored(Bundle savedInstanceState)
        {
            _called = true;
        }

        public virtual void OnStart()
        {
            _called = true;
        }

        public virtual void OnResume()
        {
            _called = true;
        }

        public virtual void OnPause()
        {
            _called = true;
        }

        public virtual void OnStop()
        {
            _called = true;
        }

        public virtual void OnDestroyView()
        {
            _called = true;
        }

        public virtual void OnDestroy()
        {
            _called = true;
        }

        public virtual void OnDetach()
        {
            _called = true;
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual Animation OnCreateAnimation(int transit, bool enter, int nextAnim)
        {
            return null;
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual void OnPrepareOptionsMenu(IMenu menu)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void OnOptionsMenuClosed(IMenu menu)
        {
        }

        public override string ToString()
        {
            return GetType().Name + "{" + (Tag ?? string.Empty) + "}";
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            bool show = false;
            if (!_hidden)
            {
                if (_hasOptionsMenu && _menuVisible)
                {
                    show = true;
                    OnCreateOptionsMenu(menu, inflater);
                }
                if (_childManager != null)
                {
                    show |= _childManager.DispatchCreateOptionsMenu(menu, inflater);
                }
            }
            return show;
        }

        internal void DispatchPrepareOptionsMenu(IMenu menu)
        {
            if (!_hidden)
            {
                if (_hasOptionsMenu && _menuVisible)
                {
                    OnPrepareOptionsMenu(menu);
                }
                _childManager?.DispatchPrepareOptionsMenu(menu);
            }
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item)
        {
            if (!_hidden)
            {
                if (_hasOptionsMenu && _menuVisible && OnOptionsItemSelected(item))
                {
                    return true;
                }
                if (_childManager != null && _childManager.DispatchOptionsItemSelected(item))
                {
                    return true;
                }
            }
            return false;
        }

        internal Fragment FindFragmentByWho(Fragment fragment)
        {
            return _childManager?.FindFragmentInTree(fragment);
        }
    }
}
