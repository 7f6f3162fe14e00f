/*
 * Turns the support FragmentManager's lifecycle callbacks into two .NET events, raised only for
 * fragment creation and destruction. Each event passes the FragmentManager as sender and wraps the
 * fragment, plus the saved state on creation, in FragmentEventArgs. Only these two callbacks are
 * overridden, so other lifecycle stages raise nothing.
 */
using System;
using Android.Support.V4.App;
using Android.OS;
using Android.Runtime;

namespace AppCoreUI.Droid.Views
{
    public class OloFragmentLifecycleCallbacks : FragmentManager.FragmentLifecycleCallbacks
    {
		public event FragmentLifeCyclerEventHandler FragmentCreated;
		public event FragmentLifeCyclerEventHandler FragmentDestroyed;

		public class FragmentEventArgs : EventArgs
		{
			public Fragment Fragment { get; }
			public Bundle SavedState { get; }

			public FragmentEventArgs(Fragment fragment, Bundle savedState = null)
			{
				Fragment = fragment;
				SavedState = savedState;
			}
		}

		public override void OnFragmentCreated(FragmentManager fm, Fragment f, Bundle savedInstanceState)
        {
            base.OnFragmentCreated(fm, f, savedInstanceState);
			// The null-conditional makes this a no-op when no handler is subscribed.
			FragmentCreated?.Invoke(fm, new FragmentEventArgs(f, savedInstanceState));
        }

        public override void OnFragmentDestroyed(FragmentManager fm, Fragment f)
        {
            base.OnFragmentDestroyed(fm, f);
			// No saved state exists at destruction, so SavedState stays null.
			FragmentDestroyed?.Invoke(fm, new FragmentEventArgs(f));
        }
    }
}
