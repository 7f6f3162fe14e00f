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
    public class FragmentActivity : Activity
    {
        private readonly FragmentManager _fragments;
        private readonly Dictionary<int, Fragment> _requestFragments = new Dictionary<int, Fragment>();
        private int _nextRequestIndex = 1;

        public FragmentActivity() => _fragments = new FragmentManager(this, null);
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) => _fragments = new FragmentManager(this, null);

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
            _fragments.ExecutePendingTransactions();
            _fragments.MoveHostState(Fragment.StateStarted);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            _fragments.ExecutePendingTransactions();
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

        public override bool OnCreatePanelMenu(int featureId, IMenu menu) => base.OnCreatePanelMenu(featureId, menu) | _fragments.DispatchCreateOptionsMenu(menu, MenuInflater);
        public override bool OnMenuItemSelected(int featureId, IMenuItem item) => base.OnMenuItemSelected(featureId, item) || _fragments.DispatchOptionsItemSelected(item);

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            var fragment = TakeRequestFragment(requestCode);
            if (fragment != null)
            {
                fragment.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
                return;
            }
            // A nonzero fragment index that is not in the table falls through to the base call
            // here; the support library logs a warning and drops such a result.
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            var fragment = TakeRequestFragment(requestCode);
            if (fragment != null)
            {
                fragment.OnRequestPermissionsResult(requestCode & 0xffff, permissions, grantResults);
                return;
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Runs a request for a fragment with the fragment's index in the high bits of the code, as Android does.
        /// </summary>
        internal void StartForFragment(Fragment fragment, int requestCode, Action<int> start)
        {
            if (requestCode == -1)
            {
                start(-1);
                return;
            }
            int index = _nextRequestIndex++ % 0x7fff + 1;
            _requestFragments[index] = fragment;
            // Bits of the request code above the lower 16 are masked off here; the support library
            // throws IllegalArgumentException for a fragment request code that uses more than the
            // lower 16 bits.
            start((index << 16) + (requestCode & 0xffff));
        }

        private Fragment TakeRequestFragment(int requestCode)
        {
            int index = (requestCode >> 16) & 0xffff;
            if (index != 0 && _requestFragments.Remove(index, out var fragment))
            {
                return fragment;
            }
            return null;
        }
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
    }
}
