/*
 * Extends the support-library drawer toggle so it remembers whether the drawer is open. It raises
 * DrawerOpened or DrawerClosed after the base toggle has handled each open or close callback.
 */
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Controls
{
    public class OloDrawerToggle : ActionBarDrawerToggle
    {
        /// <summary>
        /// Starts false and changes only in the open and close callbacks, so a drawer that starts
        /// open is not reflected until a callback fires.
        /// </summary>
        private bool _isOpen = false;

        public event System.EventHandler DrawerOpened;
        public event System.EventHandler DrawerClosed;

        public OloDrawerToggle(Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) : base(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
            _isOpen = true;

            DrawerOpened?.Invoke(this, System.EventArgs.Empty);
        }

        public override void OnDrawerClosed(View drawerView)
        {
            base.OnDrawerClosed(drawerView);
            _isOpen = false;
            DrawerClosed?.Invoke(this, System.EventArgs.Empty);
        }

        public bool IsDrawerOpen
        {
            // Reports the last callback received; it does not query the DrawerLayout.
            get { return _isOpen; }
        }
    }
}
