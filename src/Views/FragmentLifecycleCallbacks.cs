/*
 * Declares the handler signature for fragment lifecycle events: a sender plus FragmentEventArgs.
 */
using Android.OS;
using Android.Views;

namespace AppCoreUI.Droid.Views
{
    public delegate void FragmentLifeCyclerEventHandler(object sender, OloFragmentLifecycleCallbacks.FragmentEventArgs e);
}
