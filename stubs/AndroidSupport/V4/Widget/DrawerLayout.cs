// Stand-in for the support library's android.support.v4.widget.DrawerLayout: open/closed state and drawer events, no sliding.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>
    /// The first child is the content; a child with layout_gravity start/left/end/right (or, when none has one, any later child) is a drawer. A closed drawer is Invisible, an open one Visible; open/close happen at once and notify the listener.
    /// </summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1;
        private readonly HashSet<View> _open = new HashSet<View>();
        private readonly Dictionary<View, int> _gravities = new Dictionary<View, int>();
        private IDrawerListener _listener;

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void SetDrawerListener(IDrawerListener listener) => _listener = listener;
        /// <summary>
        /// Lock mode is ignored in this stub, unlike the support library, where locked closed keeps
        /// the user from opening the drawer with a swipe.
        /// </summary>
        public void SetDrawerLockMode(int lockMode) { }
        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);
        public bool IsDrawerOpen(int gravity) => _open.Contains(FindDrawer(gravity));
        public void CloseDrawer(int gravity) => CloseDrawer(FindDrawer(gravity));
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (@params is LayoutParams drawerParams && drawerParams.Gravity != 0)
            {
                _gravities[child] = drawerParams.Gravity;
            }
            base.AddView(child, index, @params);
            if (IsDrawerView(child))
            {
                child.Visibility = ViewStates.Invisible;
            }
        }

        public bool IsDrawerView(View child)
        {
            if (child?.Parent != this)
            {
                return false;
            }
            var sided = _gravities.Where(p => p.Key.Parent == this && (p.Value & 0x03) != 0).Select(p => p.Key).ToList();
            return sided.Count > 0 ? sided.Contains(child) : IndexOfChild(child) > 0;
        }

        public void OpenDrawer(View drawerView)
        {
            // A view that is not a drawer is silently ignored here, whereas the support library
            // throws.
            if (IsDrawerView(drawerView) && _open.Add(drawerView))
            {
                drawerView.Visibility = ViewStates.Visible;
                _listener?.OnDrawerOpened(drawerView);
            }
        }

        public void CloseDrawer(View drawerView)
        {
            if (_open.Remove(drawerView))
            {
                drawerView.Visibility = ViewStates.Invisible;
                _listener?.OnDrawerClosed(drawerView);
            }
        }

        private View FindDrawer(int gravity)
        {
            var drawers = Enumerable.Range(0, ChildCount).Select(GetChildAt).Where(IsDrawerView).ToList();
            bool end = (gravity & 0x07) == 0x05;
            // With no matching drawer this falls back to the first drawer or null, where the
            // support library's CloseDrawer throws instead.
            return drawers.FirstOrDefault(d => _gravities.TryGetValue(d, out int g) && ((g & 0x07) == 0x05) == end) ?? drawers.FirstOrDefault();
        }

        /// <summary>
        /// Keeps the child's layout_gravity ("start", "left|center", "0x800003", ...).
        /// </summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                foreach (var part in (attrs?.GetAttributeValue("http://schemas.android.com/apk/res/android", "layout_gravity") ?? "").Split('|'))
                {
                    var p = part.Trim().ToLowerInvariant();
                    Gravity |= p.StartsWith("0x") ? Convert.ToInt32(p.Substring(2), 16) : p == "start" || p == "left" ? 0x800003 : p == "end" || p == "right" ? 0x800005 : 0;
                }
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int Gravity { get; set; }
        }

        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
        }
    }
}
