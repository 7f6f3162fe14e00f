// Stand-in for AppCompat's android.support.v7.app.AppCompatActivity, ActionBar and ActionBarDrawerToggle: the support action bar is a Toolbar of the layout; the toggle only keeps its flag.
using System;
using Android.App;
using Android.Content.Res;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
            InvalidateOptionsMenu();
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar) => Toolbar = toolbar;

        public Android.Support.V7.Widget.Toolbar Toolbar { get; }
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// The arguments are ignored and SyncState, OnConfigurationChanged and the drawer callbacks
        /// do nothing here, unlike the support library, which draws and updates the toolbar's
        /// drawer indicator.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }

        public bool DrawerIndicatorEnabled { get; set; } = true;
        public void SyncState() { }
        public void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerClosed(View drawerView) { }
    }
}
