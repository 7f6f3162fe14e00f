// Stand-in for AppCompat's android.support.v7.widget.Toolbar: keeps title, subtitle, navigation icon and its own menu; the host raises navigation and menu-item clicks.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>
    /// An app bar. The device raises its navigation button with <see cref="PerformNavigationClick"/>
    /// and an item of its own menu with <see cref="PerformMenuItemClick"/> (or the item's PerformClick).
    /// </summary>
    public class Toolbar : ViewGroup
    {
        private Java.Lang.ICharSequence _title;
        private Java.Lang.ICharSequence _subtitle;
        private Java.Lang.ICharSequence _navigationContentDescription;
        private Drawable _navigationIcon;
        private View.IOnClickListener _navigationListener;
        private IOnMenuItemClickListener _menuItemClickListener;
        private IMenu _menu;

        public Toolbar(Context context)
            : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        /// <summary>The activity that made this toolbar its support action bar, if any.</summary>
        internal AppCompatActivity SupportActivity { get; set; }

        public string Title
        {
            get { return TitleFormatted?.ToString(); }
            set { TitleFormatted = value == null ? null : new Java.Lang.String(value); }
        }

        public virtual Java.Lang.ICharSequence TitleFormatted
        {
            get { return _title; }
            set { _title = value; }
        }

        public string Subtitle
        {
            get { return SubtitleFormatted?.ToString(); }
            set { SubtitleFormatted = value == null ? null : new Java.Lang.String(value); }
        }

        public virtual Java.Lang.ICharSequence SubtitleFormatted
        {
            get { return _subtitle; }
            set { _subtitle = value; }
        }

        public virtual Drawable NavigationIcon
        {
            get { return _navigationIcon; }
            set { _navigationIcon = value; }
        }

        public string NavigationContentDescription
        {
            get { return NavigationContentDescriptionFormatted?.ToString(); }
            set { NavigationContentDescriptionFormatted = value == null ? null : new Java.Lang.String(value); }
        }

        public virtual Java.Lang.ICharSequence NavigationContentDescriptionFormatted
        {
            get { return _navigationContentDescription; }
            set { _navigationContentDescription = value; }
        }

        public virtual int ContentInsetStart => 0;

        public virtual int ContentInsetEnd => 0;

        public int ContentInsetStartWithNavigation { get; set; }

        public Drawable OverflowIcon { get; set; }

        public IMenu Menu
        {
            get
            {
                if (_menu == null)
                {
                    _menu = new Android.Views.Menu(Context) { ItemClickHandler = PerformMenuItemClick };
                }
                return _menu;
            }
        }

        public virtual void SetTitle(int resId)
        {
            Title = Context.GetString(resId);
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public virtual void SetSubtitle(int resId)
        {
            Subtitle = Context.GetString(resId);
        }

        public virtual void SetNavigationIcon(int resId)
        {
            NavigationIcon = Context.Resources.GetDrawable(resId);
        }

        public virtual void SetNavigationContentDescription(int resId)
        {
            NavigationContentDescription = resId == 0 ? null : Context.GetString(resId);
        }

        public virtual void SetNavigationOnClickListener(View.IOnClickListener listener)
        {
            _navigationListener = listener;
        }

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener)
        {
            _menuItemClickListener = listener;
        }

        public virtual void InflateMenu(int resId)
        {
            new MenuInflater(Context).Inflate(resId, Menu);
        }

        public void SetContentInsetsRelative(int contentInsetStart, int contentInsetEnd)
        {
        }

        public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight)
        {
        }

        public void SetTitleTextColor(int color)
        {
        }

        public void SetSubtitleTextColor(int color)
        {
        }

        public void DismissPopupMenus()
        {
        }

        public bool HideOverflowMenu()
        {
            return false;
        }

        /// <summary>
        /// Raises the navigation button as a tap on it does: the listener and NavigationClick, or, for a
        /// support action bar with home-as-up and no listener, the activity's OnSupportNavigateUp.
        /// Returns false when nothing handled it.
        /// </summary>
        public bool PerformNavigationClick()
        {
            bool handled = false;
            if (_navigationListener != null)
            {
                _navigationListener.OnClick(this);
                handled = true;
            }
            if (NavigationClick != null)
            {
                NavigationClick(this, new NavigationClickEventArgs(this));
                handled = true;
            }
            if (!handled && SupportActivity != null && SupportActivity.SupportActionBar != null && SupportActivity.SupportActionBar.DisplayOptionsHomeAsUp)
            {
                SupportActivity.DispatchHomeSelected();
                handled = true;
            }
            return handled;
        }

        /// <summary>Raises a click on an item of this toolbar's own menu. Returns whether a handler took it.</summary>
        public bool PerformMenuItemClick(IMenuItem item)
        {
            bool handled = false;
            if (_menuItemClickListener != null)
            {
                handled = _menuItemClickListener.OnMenuItemClick(item);
            }
            if (MenuItemClick != null)
            {
                var args = new MenuItemClickEventArgs(true, item);
                MenuItemClick(this, args);
                handled |= args.Handled;
            }
            return handled;
        }

        public interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view)
            {
                View = view;
            }

            public View View { get; }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }

        /// <summary>Layout parameters of a toolbar child.</summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(Context context, IAttributeSet attrs)
                : base(context, attrs)
            {
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public int Gravity { get; set; }
        }
    }
}
