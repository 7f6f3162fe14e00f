// Stand-in for the support library's android.support.v4.app.FragmentActivity and ActivityCompat: hosts a FragmentManager and routes results, permissions and menus to fragments.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>An activity that hosts support fragments and moves them with its own lifecycle.</summary>
    public class FragmentActivity : Activity
    {
        private readonly FragmentManager _fragments;
        private readonly Dictionary<int, Fragment> _requestFragments = new Dictionary<int, Fragment>();
        private int _nextRequestIndex = 1;

        public FragmentActivity()
        {
            _fragments = new FragmentManager(this);
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _fragments = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager => _fragments;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _fragments.MoveHostState(Fragment.StateCreated);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _fragments.MoveHostState(Fragment.StateActivityCreated);
            _fragments.ExecutePendingSafely();
            _fragments.MoveHostState(Fragment.StateStarted);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            _fragments.ExecutePendingSafely();
            _fragments.MoveHostState(Fragment.StateResumed);
        }

        protected override void OnPause()
        {
            base.OnPause();
            _fragments.MoveHostState(Fragment.StateStarted);
        }

        protected override void OnStop()
        {
            base.OnStop();
            _fragments.MoveHostState(Fragment.StateActivityCreated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _fragments.DispatchDestroy();
        }

        public override void OnBackPressed()
        {
            if (!_fragments.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        public override bool OnCreatePanelMenu(int featureId, IMenu menu)
        {
            bool show = base.OnCreatePanelMenu(featureId, menu);
            show |= _fragments.DispatchCreateOptionsMenu(menu, MenuInflater);
            return show;
        }

        public override bool OnPreparePanel(int featureId, View view, IMenu menu)
        {
            bool show = base.OnPreparePanel(featureId, view, menu);
            _fragments.DispatchPrepareOptionsMenu(menu);
            return show;
        }

        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (base.OnMenuItemSelected(featureId, item))
            {
                return true;
            }
            return _fragments.DispatchOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            int index = (requestCode >> 16) & 0xffff;
            if (index != 0 && _requestFragments.TryGetValue(index, out var fragment))
            {
                _requestFragments.Remove(index);
                fragment.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
                return;
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            int index = (requestCode >> 16) & 0xffff;
            if (index != 0 && _requestFragments.TryGetValue(index, out var fragment))
            {
                _requestFragments.Remove(index);
                fragment.OnRequestPermissionsResult(requestCode & 0xffff, permissions, grantResults);
                return;
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public virtual void OnAttachFragment(Fragment fragment)
        {
        }

        public void SupportInvalidateOptionsMenu()
        {
            InvalidateOptionsMenu();
        }

        internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            if (requestCode == -1)
            {
                StartActivityForResult(intent, -1);
                return;
            }
            StartActivityForResult(intent, (RegisterRequestFragment(fragment) << 16) + (requestCode & 0xffff));
        }

        internal void RequestPermissionsFromFragment(Fragment fragment, string[] permissions, int requestCode)
        {
            RequestPermissions(permissions, (RegisterRequestFragment(fragment) << 16) + (requestCode & 0xffff));
        }

        private int RegisterRequestFragment(Fragment fragment)
        {
            int index = _nextRequestIndex++;
            if (_nextRequestIndex > 0xfffe)
            {
                _nextRequestIndex = 1;
            }
            _requestFragments[index] = fragment;
            return index;
        }
    }

    /// <summary>Static helpers over Activity.</summary>
    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
        {
            return false;
        }

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            activity.RequestPermissions(permissions, requestCode);
        }

        public static void FinishAffinity(Activity activity)
        {
            activity.FinishAffinity();
        }
    }
}
