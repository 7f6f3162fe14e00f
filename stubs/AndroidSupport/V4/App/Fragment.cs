// Stand-in for the support library's android.support.v4.app.Fragment (Xamarin.Android.Support.Fragment): a plain state machine driven by its FragmentManager.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    using Animation = Android.Views.Animations.Animation;
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal const int StateInitializing = 0, StateCreated = 1, StateActivityCreated = 2, StateStarted = 3, StateResumed = 4;
        internal int _state, _containerId, _backStackNesting;
        internal FragmentManager _manager, _childManager;
        internal bool _added, _pendingEnter;
        internal ViewGroup _container;
        internal Java.Lang.Object _pendingEnterTransition;
        private bool _hasOptionsMenu;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity => _manager?.HostActivity;
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public FragmentManager FragmentManager => _manager;
        public Resources Resources => Activity?.Resources;
        public bool IsAdded => _manager != null && _added;
        public Java.Lang.Object EnterTransition { get; set; }
        public Java.Lang.Object ExitTransition { get; set; }
        public Java.Lang.Object ReturnTransition { get; set; }
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }

        public FragmentManager ChildFragmentManager
        {
            get
            {
                if (_childManager == null)
                {
                    _childManager = new FragmentManager(null, this);
                    _childManager.MoveHostState(_state);
                }
                return _childManager;
            }
        }

        public bool HasOptionsMenu
        {
            get { return _hasOptionsMenu; }
            set
            {
                if (_hasOptionsMenu != value)
                {
                    _hasOptionsMenu = value;
                    if (IsAdded)
                    {
                        Activity?.InvalidateOptionsMenu();
                    }
                }
            }
        }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }

        /// <summary>
        /// With no attached activity, these calls reach a null Activity in this stub; the support
        /// library throws IllegalStateException for a fragment that is not attached to an activity.
        /// </summary>
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartForFragment(this, requestCode, code => Activity.StartActivityForResult(intent, code));
        public void RequestPermissions(string[] permissions, int requestCode) => Activity.StartForFragment(this, requestCode, code => Activity.RequestPermissions(permissions, code));

        internal virtual LayoutInflater GetLayoutInflater() => LayoutInflater.From(Activity);

        /// <summary>
        /// The manager in this stub passes null as every savedInstanceState and keeps no saved
        /// state; the support library passes the saved bundle when a fragment is re-created.
        /// </summary>
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual Animation OnCreateAnimation(int transit, bool enter, int nextAnim) => null;
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (_hasOptionsMenu)
            {
                OnCreateOptionsMenu(menu, inflater);
            }
            return (_childManager?.DispatchCreateOptionsMenu(menu, inflater) ?? false) | _hasOptionsMenu;
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item) => (_hasOptionsMenu && OnOptionsItemSelected(item)) || (_childManager?.DispatchOptionsItemSelected(item) ?? false);
    }
}
