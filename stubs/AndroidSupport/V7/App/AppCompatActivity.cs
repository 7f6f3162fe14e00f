// Stand-in for AppCompat's android.support.v7.app.AppCompatActivity, ActionBar and ActionBarDrawerToggle: the support action bar is a Toolbar whose title and navigation state are kept.
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace Android.Support.V7.App
{
    /// <summary>A FragmentActivity whose action bar can be a Toolbar of its layout.</summary>
    public class AppCompatActivity : FragmentActivity
    {
        private ActionBar _actionBar;

        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ActionBar SupportActionBar => _actionBar;

        public virtual void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            if (_actionBar is ToolbarActionBar old)
            {
                old.Toolbar.SupportActivity = null;
            }
            if (toolbar == null)
            {
                _actionBar = null;
                return;
            }
            var actionBar = new ToolbarActionBar(toolbar, this);
            toolbar.SupportActivity = this;
            _actionBar = actionBar;
            if (!string.IsNullOrEmpty(TitleFormatted?.ToString()))
            {
                toolbar.Title = TitleFormatted.ToString();
            }
            InvalidateOptionsMenu();
        }

        public virtual bool OnSupportNavigateUp()
        {
            return false;
        }

        public void SupportFinishAfterTransition()
        {
            Finish();
        }

        internal void DispatchHomeSelected()
        {
            if (_actionBar != null && _actionBar.DisplayOptionsHomeAsUp)
            {
                OnSupportNavigateUp();
            }
        }
    }

    /// <summary>The activity's action bar: title, subtitle and the home-as-up flag.</summary>
    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract string Title { get; set; }

        public abstract string Subtitle { get; set; }

        public abstract bool IsShowing { get; }

        public abstract void Show();

        public abstract void Hide();

        internal bool DisplayOptionsHomeAsUp { get; set; }

        public virtual void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            DisplayOptionsHomeAsUp = showHomeAsUp;
        }

        public virtual void SetHomeButtonEnabled(bool enabled)
        {
        }

        public virtual void SetDisplayShowTitleEnabled(bool showTitle)
        {
        }

        public virtual void SetDisplayShowHomeEnabled(bool showHome)
        {
        }

        public virtual void SetHomeAsUpIndicator(Drawable indicator)
        {
        }

        public virtual void SetHomeAsUpIndicator(int resId)
        {
        }

        public void SetTitle(int resId)
        {
            Title = Application.Context.GetString(resId);
        }
    }

    internal sealed class ToolbarActionBar : ActionBar
    {
        public ToolbarActionBar(Android.Support.V7.Widget.Toolbar toolbar, AppCompatActivity activity)
        {
            Toolbar = toolbar;
            Activity = activity;
        }

        public Android.Support.V7.Widget.Toolbar Toolbar { get; }

        public AppCompatActivity Activity { get; }

        public override string Title
        {
            get { return Toolbar.Title; }
            set { Toolbar.Title = value; }
        }

        public override string Subtitle
        {
            get { return Toolbar.Subtitle; }
            set { Toolbar.Subtitle = value; }
        }

        public override bool IsShowing => Toolbar.Visibility == ViewStates.Visible;

        public override void Show()
        {
            Toolbar.Visibility = ViewStates.Visible;
        }

        public override void Hide()
        {
            Toolbar.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>Ties a DrawerLayout to the action bar's home button; keeps the indicator flag only.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        private readonly Activity _activity;
        private readonly DrawerLayout _drawerLayout;

        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _activity = activity;
            _drawerLayout = drawerLayout;
        }

        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _activity = activity;
            _drawerLayout = drawerLayout;
            if (toolbar != null)
            {
                toolbar.NavigationClick += (sender, e) => Toggle();
            }
        }

        protected ActionBarDrawerToggle(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool DrawerIndicatorEnabled { get; set; } = true;

        public bool DrawerSlideAnimationEnabled { get; set; } = true;

        public Drawable DrawerArrowDrawable { get; set; }

        public EventHandler ToolbarNavigationClickListener { get; set; }

        public void SyncState()
        {
        }

        public void OnConfigurationChanged(Configuration newConfig)
        {
            SyncState();
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item != null && item.ItemId == Android.Resource.Id.Home && DrawerIndicatorEnabled)
            {
                Toggle();
                return true;
            }
            return false;
        }

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        public virtual void OnDrawerSlide(View drawerView, float slideOffset)
        {
        }

        public virtual void OnDrawerStateChanged(int newState)
        {
        }

        private void Toggle()
        {
            if (_drawerLayout == null)
            {
                return;
            }
            if (_drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                _drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                _drawerLayout.OpenDrawer((int)GravityFlags.Start);
            }
        }
    }
}
