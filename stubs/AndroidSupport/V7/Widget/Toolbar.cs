// Stand-in for AppCompat's android.support.v7.widget.Toolbar: keeps title, navigation icon and its own menu; the host raises navigation and menu-item clicks.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>
    /// An app bar; the host raises its navigation button with PerformNavigationClick and its own menu items with their PerformClick.
    /// </summary>
    public class Toolbar : ViewGroup
    {
        private View.IOnClickListener _navigationListener;
        private IMenu _menu;

        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public virtual Java.Lang.ICharSequence TitleFormatted { get; set; }
        public virtual Drawable NavigationIcon { get; set; }
        public virtual Java.Lang.ICharSequence NavigationContentDescriptionFormatted { get; set; }
        /// <summary>
        /// Always 0 here; AppCompat's Toolbar reports the start inset its attributes or style set.
        /// </summary>
        public virtual int ContentInsetStart => 0;
        public IMenu Menu => _menu = _menu ?? new Android.Views.Menu(Context) { ItemClickHandler = PerformMenuItemClick };
        /// <summary>
        /// GetString drops styled text; AppCompat's Toolbar reads the resource with GetText,
        /// keeping it.
        /// </summary>
        public virtual void SetTitle(int resId) => Title = Context.GetString(resId);
        /// <summary>
        /// Id 0 is looked up here; AppCompat's Toolbar clears the description for it.
        /// </summary>
        public virtual void SetNavigationContentDescription(int resId) => NavigationContentDescriptionFormatted = new Java.Lang.String(Context.GetString(resId));
        public virtual void SetNavigationOnClickListener(View.IOnClickListener listener) => _navigationListener = listener;
        public virtual void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        public string Title
        {
            get { return TitleFormatted?.ToString(); }
            set { TitleFormatted = value == null ? null : new Java.Lang.String(value); }
        }

        /// <summary>
        /// A tap on the navigation button; false when no listener took it.
        /// </summary>
        public bool PerformNavigationClick()
        {
            _navigationListener?.OnClick(this);
            return _navigationListener != null;
        }

        public bool PerformMenuItemClick(IMenuItem item)
        {
            var args = new MenuItemClickEventArgs(MenuItemClick != null, item);
            MenuItemClick?.Invoke(this, args);
            return args.Handled;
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
    }
}
