// Stand-in for the support library's android.support.v4.widget.DrawerLayout and NestedScrollView: open/closed state and drawer events, no sliding.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>
    /// The first child is the content; a child laid out with gravity start/left/end/right (or, when none
    /// says so, any later child) is a drawer. A closed drawer is Invisible, an open one Visible (as on
    /// Android once the slide ends). Opening and closing happen at once and notify the listeners.
    /// </summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;
        public const int LockModeUndefined = 3;
        public const int StateIdle = 0;

        private const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private const int GravityLeft = 0x03;
        private const int GravityRight = 0x05;
        private const int GravityStart = 0x00800003;
        private const int GravityEnd = 0x00800005;

        private readonly HashSet<View> _openDrawers = new HashSet<View>();
        private readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();
        private readonly Dictionary<View, int> _gravities = new Dictionary<View, int>();
        private IDrawerListener _drawerListener;
        private int _lockMode;

        public DrawerLayout(Context context)
            : base(context)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;

        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        public event EventHandler<DrawerSlideEventArgs> DrawerSlide;

        public event EventHandler<DrawerStateChangedEventArgs> DrawerStateChanged;

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            int gravity = ReadGravity(@params);
            if (gravity != 0)
            {
                _gravities[child] = gravity;
            }
            base.AddView(child, index, @params);
            if (IsDrawerView(child) && !_openDrawers.Contains(child))
            {
                child.Visibility = ViewStates.Invisible;
            }
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var result = new LayoutParams(Context, attrs);
            return result;
        }

        /// <summary>True when the child is one of the drawers (not the main content).</summary>
        public bool IsDrawerView(View child)
        {
            if (child == null || child.Parent != this)
            {
                return false;
            }
            if (_gravities.TryGetValue(child, out int gravity) && IsSideGravity(gravity))
            {
                return true;
            }
            if (_gravities.Count > 0)
            {
                foreach (var pair in _gravities)
                {
                    if (pair.Key.Parent == this && IsSideGravity(pair.Value))
                    {
                        return false;
                    }
                }
            }
            return IndexOfChild(child) > 0;
        }

        public void SetDrawerListener(IDrawerListener listener)
        {
            _drawerListener = listener;
        }

        public void AddDrawerListener(IDrawerListener listener)
        {
            _listeners.Add(listener);
        }

        public void RemoveDrawerListener(IDrawerListener listener)
        {
            _listeners.Remove(listener);
        }

        public void SetDrawerLockMode(int lockMode)
        {
            _lockMode = lockMode;
            if (lockMode == LockModeLockedClosed)
            {
                CloseDrawers();
            }
        }

        public void SetDrawerLockMode(int lockMode, int edgeGravity)
        {
            SetDrawerLockMode(lockMode);
        }

        public void SetDrawerLockMode(int lockMode, View drawerView)
        {
            SetDrawerLockMode(lockMode);
        }

        public int GetDrawerLockMode(int edgeGravity)
        {
            return _lockMode;
        }

        public int GetDrawerLockMode(View drawerView)
        {
            return _lockMode;
        }

        public void OpenDrawer(View drawerView)
        {
            OpenDrawer(drawerView, true);
        }

        public void OpenDrawer(View drawerView, bool animate)
        {
            if (!IsDrawerView(drawerView))
            {
                throw new ArgumentException("View " + drawerView + " is not a sliding drawer");
            }
            if (_openDrawers.Add(drawerView))
            {
                drawerView.Visibility = ViewStates.Visible;
                foreach (var listener in Listeners())
                {
                    listener.OnDrawerSlide(drawerView, 1f);
                    listener.OnDrawerOpened(drawerView);
                }
                DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawerView));
            }
        }

        public void OpenDrawer(int gravity)
        {
            var drawer = FindDrawerWithGravity(gravity);
            if (drawer == null)
            {
                throw new ArgumentException("No drawer view found with gravity " + gravity);
            }
            OpenDrawer(drawer);
        }

        public void CloseDrawer(View drawerView)
        {
            CloseDrawer(drawerView, true);
        }

        public void CloseDrawer(View drawerView, bool animate)
        {
            if (!IsDrawerView(drawerView))
            {
                throw new ArgumentException("View " + drawerView + " is not a sliding drawer");
            }
            if (_openDrawers.Remove(drawerView))
            {
                drawerView.Visibility = ViewStates.Invisible;
                foreach (var listener in Listeners())
                {
                    listener.OnDrawerSlide(drawerView, 0f);
                    listener.OnDrawerClosed(drawerView);
                }
                DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawerView));
            }
        }

        public void CloseDrawer(int gravity)
        {
            var drawer = FindDrawerWithGravity(gravity);
            if (drawer == null)
            {
                throw new ArgumentException("No drawer view found with gravity " + gravity);
            }
            CloseDrawer(drawer);
        }

        public void CloseDrawers()
        {
            foreach (var drawer in new List<View>(_openDrawers))
            {
                CloseDrawer(drawer);
            }
        }

        public bool IsDrawerOpen(View drawer)
        {
            return _openDrawers.Contains(drawer);
        }

        public bool IsDrawerOpen(int drawerGravity)
        {
            var drawer = FindDrawerWithGravity(drawerGravity);
            return drawer != null && IsDrawerOpen(drawer);
        }

        public bool IsDrawerVisible(View drawer)
        {
            return IsDrawerOpen(drawer);
        }

        public bool IsDrawerVisible(int drawerGravity)
        {
            return IsDrawerOpen(drawerGravity);
        }

        private IEnumerable<IDrawerListener> Listeners()
        {
            var all = new List<IDrawerListener>();
            if (_drawerListener != null)
            {
                all.Add(_drawerListener);
            }
            all.AddRange(_listeners);
            return all;
        }

        private View FindDrawerWithGravity(int gravity)
        {
            bool wantsEnd = (gravity & 0x07) == GravityRight || (gravity & GravityEnd) == GravityEnd;
            View fallback = null;
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (!IsDrawerView(child))
                {
                    continue;
                }
                if (_gravities.TryGetValue(child, out int childGravity))
                {
                    bool childIsEnd = (childGravity & 0x07) == GravityRight || (childGravity & GravityEnd) == GravityEnd;
                    if (childIsEnd == wantsEnd)
                    {
                        return child;
                    }
                }
                else if (fallback == null)
                {
                    fallback = child;
                }
            }
            return fallback;
        }

        private static bool IsSideGravity(int gravity)
        {
            int horizontal = gravity & 0x07;
            return horizontal == GravityLeft || horizontal == GravityRight;
        }

        private static int ReadGravity(ViewGroup.LayoutParams @params)
        {
            switch (@params)
            {
                case LayoutParams drawerParams:
                    return drawerParams.Gravity;
                case FrameLayout.LayoutParams frameParams:
                    return (int)frameParams.Gravity;
                default:
                    return 0;
            }
        }

        internal static int ParseGravity(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return Convert.ToInt32(value.Substring(2), 16);
            }
            if (int.TryParse(value, out int number))
            {
                return number;
            }
            int gravity = 0;
            foreach (var part in value.Split('|'))
            {
                switch (part.Trim().ToLowerInvariant())
                {
                    case "start":
                        gravity |= GravityStart;
                        break;
                    case "end":
                        gravity |= GravityEnd;
                        break;
                    case "left":
                        gravity |= GravityLeft;
                        break;
                    case "right":
                        gravity |= GravityRight;
                        break;
                }
            }
            return gravity;
        }

        /// <summary>Layout parameters that keep the child's layout_gravity.</summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(Context context, IAttributeSet attrs)
                : base(context, attrs)
            {
                Gravity = ParseGravity(attrs?.GetAttributeValue(AndroidNamespace, "layout_gravity"));
            }

            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(int width, int height, int gravity)
                : base(width, height)
            {
                Gravity = gravity;
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public int Gravity { get; set; }
        }

        /// <summary>Receives the drawer's open/close/slide changes.</summary>
        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);

            void OnDrawerOpened(View drawerView);

            void OnDrawerSlide(View drawerView, float slideOffset);

            void OnDrawerStateChanged(int newState);
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView)
            {
                DrawerView = drawerView;
            }

            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView)
            {
                DrawerView = drawerView;
            }

            public View DrawerView { get; }
        }

        public class DrawerSlideEventArgs : EventArgs
        {
            public DrawerSlideEventArgs(View drawerView, float slideOffset)
            {
                DrawerView = drawerView;
                SlideOffset = slideOffset;
            }

            public View DrawerView { get; }

            public float SlideOffset { get; }
        }

        public class DrawerStateChangedEventArgs : EventArgs
        {
            public DrawerStateChangedEventArgs(int newState)
            {
                NewState = newState;
            }

            public int NewState { get; }
        }
    }

    /// <summary>A vertical scroll container; scrolling is not simulated.</summary>
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context)
            : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool FillViewport { get; set; }

        public bool SmoothScrollingEnabled { get; set; } = true;

        public bool FullScroll(int direction)
        {
            return false;
        }

        public void SmoothScrollTo(int x, int y)
        {
        }
    }
}
