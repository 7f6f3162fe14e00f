// Stand-in for Mono.Android's android.view helpers: ViewTreeObserver, Window, input events, GestureDetector, ContextThemeWrapper, ViewPropertyAnimator.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterVertical = 16,
        Center = 17,
        FillHorizontal = 7,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }
    [Flags]
    public enum SoftInput
    {
        StateVisible = 4,
    }
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _globalLayout = new List<IOnGlobalLayoutListener>();
        private EventHandler _globalLayoutEvent;
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayout.Add(listener);
        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim) => _globalLayout.Remove(victim);
        public void DispatchOnGlobalLayout()
        {
            foreach (var listener in _globalLayout.ToList()) { listener.OnGlobalLayout(); }
            _globalLayoutEvent?.Invoke(this, EventArgs.Empty);
        }
        internal void Merge(ViewTreeObserver other)
        {
            _globalLayout.AddRange(other._globalLayout);
            _globalLayoutEvent += other._globalLayoutEvent;
        }
        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }
    public abstract class Window : Java.Lang.Object
    {
        public const int IdAndroidContent = 16908290;
        protected Window(Context context) => Context = context;
        public Context Context { get; }
        public abstract View DecorView { get; }
        public SoftInput SoftInputMode { get; private set; }
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public abstract void SetContentView(View view);
        public abstract void SetContentView(View view, ViewGroup.LayoutParams @params);
        public abstract void SetContentView(int layoutResID);
        public View FindViewById(int id) => DecorView.FindViewById(id);
        public T FindViewById<T>(int id)
            where T : View => DecorView.FindViewById<T>(id);
        public abstract LayoutInflater LayoutInflater { get; }
    }
    internal sealed class PhoneWindow : Window
    {
        private readonly FrameLayout _decor;
        private readonly FrameLayout _content;
        private LayoutInflater _inflater;
        public PhoneWindow(Context context)
            : base(context)
        {
            _decor = new FrameLayout(context);
            _content = new FrameLayout(context) { Id = IdAndroidContent };
            _decor.AddView(_content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }
        public override View DecorView => _decor;
        public override LayoutInflater LayoutInflater
        {
            get
            {
                if (_inflater == null)
                {
                    _inflater = LayoutInflater.From(Context);
                    if (Context is LayoutInflater.IFactory2 privateFactory) { _inflater.SetPrivateFactory(privateFactory); }
                }
                return _inflater;
            }
        }
        public override void SetContentView(View view) => SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            _content.RemoveAllViews();
            // A null view is skipped here, whereas Android passes it to addView, which throws.
            if (view != null) { _content.AddView(view, @params); }
        }
        public override void SetContentView(int layoutResID)
        {
            _content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, _content, true);
        }
        public bool IsAttached => _decor.IsAttachedToWindow;
        public void Attach(int width, int height)
        {
            if (!_decor.IsAttachedToWindow) { _decor.AttachAsWindowRoot(this, width, height); }
        }
        public void Detach() => _decor.DispatchDetachedFromWindow();
    }
    public class ContextThemeWrapper : ContextWrapper
    {
        private Resources.Theme _theme;
        private int _themeResource;
        private LayoutInflater _inflater;
        public ContextThemeWrapper() : base(null) { }
        public ContextThemeWrapper(Context @base, int themeResId)
            : base(@base)
        {
            _themeResource = themeResId;
        }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override Resources.Theme Theme
        {
            get
            {
                if (_theme == null)
                {
                    _theme = Resources.NewTheme();
                    var baseTheme = BaseContext?.Theme;
                    if (baseTheme != null) { _theme.SetTo(baseTheme); }
                    // With a theme resource of 0 no style is applied here, whereas Android first
                    // picks a default theme.
                    if (_themeResource != 0) { _theme.ApplyStyle(_themeResource, true); }
                }
                return _theme;
            }
        }
        public override void SetTheme(int resid)
        {
            _themeResource = resid;
            if (_theme != null && resid != 0) { _theme.ApplyStyle(resid, true); }
        }
        internal void ApplyThemeStyle(string styleName) => Theme.ApplyStyle(styleName);
        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
            {
                return _inflater ?? (_inflater = ((LayoutInflater)BaseContext.GetSystemService(name)).CloneInContext(this));
            }
            return BaseContext.GetSystemService(name);
        }
    }
    public abstract class InputEvent : Java.Lang.Object
    {
        public virtual long EventTime { get; protected set; }
    }
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Cancel = 3,
    }
    public sealed class MotionEvent : InputEvent
    {
        private MotionEvent(MotionEventActions action, float x, float y, long downTime, long eventTime)
        {
            Action = action;
            ActionMasked = action;
            RawX = X = x;
            RawY = Y = y;
            DownTime = downTime;
            EventTime = eventTime;
        }
        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked { get; }
        public float X { get; }
        public float Y { get; }
        public float RawX { get; }
        public float RawY { get; }
        public long DownTime { get; }
        /// <summary>
        /// metaState is dropped here, while Android stores it on the event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y, downTime, eventTime);
    }
    public enum KeyEventActions
    {
        Up = 1,
    }
    public class KeyEvent : InputEvent
    {
        public KeyEvent(KeyEventActions action) => Action = action;
        public KeyEventActions Action { get; }
    }
    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener _listener;
        private EventHandler<DoubleTapEventArgs> _doubleTap;
        public GestureDetector(Context context, IOnGestureListener listener) => _listener = listener;
        public event EventHandler<DoubleTapEventArgs> DoubleTap
        {
            add => _doubleTap += value;
            remove => _doubleTap -= value;
        }
        /// <summary>
        /// Always false: no gesture is detected, the listener is never called and DoubleTap is
        /// never raised, unlike Android's GestureDetector.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent ev) => false;
        public interface IOnGestureListener : IJavaObject
        {
        }
        public interface IOnDoubleTapListener : IJavaObject
        {
        }
        public class DoubleTapEventArgs : EventArgs
        {
            public DoubleTapEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }
}
