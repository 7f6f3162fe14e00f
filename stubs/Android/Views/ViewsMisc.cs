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
        ClipHorizontal = 8,
        ClipVertical = 128,
        RelativeLayoutDirection = 8388608,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        Fullscreen = 1024,
        Secure = 8192,
        DrawsSystemBarBackgrounds = int.MinValue,
        TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728,
        DimBehind = 2,
        NotFocusable = 8,
        AltFocusableIm = 131072,
        LayoutNoLimits = 512,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
        ActionBar = 8,
        ContentTransitions = 12,
        ActivityTransitions = 13,
    }

    /// <summary>Window-wide listeners (global layout, pre-draw, focus changes) of the attached views.</summary>
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _globalLayout = new List<IOnGlobalLayoutListener>();
        private readonly List<IOnPreDrawListener> _preDraw = new List<IOnPreDrawListener>();
        private EventHandler _globalLayoutEvent;
        private EventHandler<PreDrawEventArgs> _preDrawEvent;

        public bool IsAlive => true;

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _globalLayout.Add(listener);

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim) => _globalLayout.Remove(victim);

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim) => _globalLayout.Remove(victim);

        public void AddOnPreDrawListener(IOnPreDrawListener listener) => _preDraw.Add(listener);

        public void RemoveOnPreDrawListener(IOnPreDrawListener victim) => _preDraw.Remove(victim);

        public event EventHandler GlobalLayout
        {
            add => _globalLayoutEvent += value;
            remove => _globalLayoutEvent -= value;
        }

        public event EventHandler<PreDrawEventArgs> PreDraw
        {
            add => _preDrawEvent += value;
            remove => _preDrawEvent -= value;
        }

        public void DispatchOnGlobalLayout()
        {
            foreach (var listener in _globalLayout.ToList())
            {
                listener.OnGlobalLayout();
            }
            _globalLayoutEvent?.Invoke(this, EventArgs.Empty);
            foreach (var listener in _preDraw.ToList())
            {
                listener.OnPreDraw();
            }
            _preDrawEvent?.Invoke(this, new PreDrawEventArgs(true));
        }

        internal void Merge(ViewTreeObserver other)
        {
            _globalLayout.AddRange(other._globalLayout);
            _preDraw.AddRange(other._preDraw);
            _globalLayoutEvent += other._globalLayoutEvent;
            _preDrawEvent += other._preDrawEvent;
        }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }

        public interface IOnPreDrawListener : IJavaObject
        {
            bool OnPreDraw();
        }

        public class PreDrawEventArgs : EventArgs
        {
            public PreDrawEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    /// <summary>A window: its decor view (root) and content frame, soft-input mode and flags.</summary>
    public abstract class Window : Java.Lang.Object
    {
        public const int IdAndroidContent = 16908290;

        protected Window(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public abstract View DecorView { get; }

        public abstract View CurrentFocus { get; }

        public SoftInput SoftInputMode { get; private set; }

        public WindowManagerFlags Flags { get; private set; }

        public Color StatusBarColor { get; private set; }

        public Color NavigationBarColor { get; private set; }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public Drawable BackgroundDrawable { get; private set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        public void SetNavigationBarColor(Color color) => NavigationBarColor = color;

        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;

        public void SetBackgroundDrawableResource(int resId) => BackgroundDrawable = Context.Resources.GetDrawable(resId);

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }

        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;

        public bool RequestFeature(WindowFeatures featureId) => true;

        public void SetWindowAnimations(int resId)
        {
        }

        public void SetDimAmount(float amount)
        {
        }

        public abstract void SetContentView(View view);

        public abstract void SetContentView(View view, ViewGroup.LayoutParams @params);

        public abstract void SetContentView(int layoutResID);

        public abstract void AddContentView(View view, ViewGroup.LayoutParams @params);

        public View FindViewById(int id) => DecorView.FindViewById(id);

        public T FindViewById<T>(int id)
            where T : View => DecorView.FindViewById<T>(id);

        public abstract LayoutInflater LayoutInflater { get; }

        public Transitions.Transition EnterTransition { get; set; }

        public Transitions.Transition ExitTransition { get; set; }

        public Transitions.Transition SharedElementEnterTransition { get; set; }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams()
            : base(MatchParent, MatchParent)
        {
        }

        public GravityFlags Gravity { get; set; }
        public float DimAmount { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    /// <summary>The window of an activity or dialog: a decor FrameLayout whose content frame has id android.R.id.content.</summary>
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

        public ViewGroup ContentParent => _content;

        public override View CurrentFocus => _decor.FindFocus();

        public override LayoutInflater LayoutInflater
        {
            get
            {
                if (_inflater == null)
                {
                    _inflater = LayoutInflater.From(Context);
                    if (Context is LayoutInflater.IFactory2 privateFactory)
                    {
                        _inflater.SetPrivateFactory(privateFactory);
                    }
                }
                return _inflater;
            }
        }

        public override void SetContentView(View view) => SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            _content.RemoveAllViews();
            if (view != null)
            {
                _content.AddView(view, @params);
            }
        }

        public override void SetContentView(int layoutResID)
        {
            _content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, _content, true);
        }

        public override void AddContentView(View view, ViewGroup.LayoutParams @params) => _content.AddView(view, @params);

        public bool IsAttached => _decor.IsAttachedToWindow;

        public void Attach(int width, int height)
        {
            if (!_decor.IsAttachedToWindow)
            {
                _decor.AttachAsWindowRoot(this, width, height);
            }
        }

        public void Detach() => _decor.DispatchDetachedFromWindow();
    }

    /// <summary>A context with its own theme (activities are one).</summary>
    public class ContextThemeWrapper : ContextWrapper
    {
        private Resources.Theme _theme;
        private int _themeResource;
        private LayoutInflater _inflater;

        public ContextThemeWrapper()
            : base(null)
        {
        }

        public ContextThemeWrapper(Context @base, int themeResId)
            : base(@base)
        {
            _themeResource = themeResId;
        }

        public ContextThemeWrapper(Context @base, Resources.Theme theme)
            : base(@base)
        {
            _theme = theme;
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int ThemeResId => _themeResource;

        public override Resources.Theme Theme
        {
            get
            {
                if (_theme == null)
                {
                    _theme = Resources.NewTheme();
                    var baseTheme = BaseContext?.Theme;
                    if (baseTheme != null)
                    {
                        _theme.SetTo(baseTheme);
                    }
                    if (_themeResource != 0)
                    {
                        _theme.ApplyStyle(_themeResource, true);
                    }
                }
                return _theme;
            }
        }

        public override void SetTheme(int resid)
        {
            _themeResource = resid;
            if (_theme != null && resid != 0)
            {
                _theme.ApplyStyle(resid, true);
            }
        }

        /// <summary>Applies a theme style by name (the manifest's activity theme).</summary>
        internal void ApplyThemeStyle(string styleName) => Theme.ApplyStyle(styleName);

        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
            {
                return _inflater ?? (_inflater = ((LayoutInflater)BaseContext.GetSystemService(name)).CloneInContext(this));
            }
            return BaseContext.GetSystemService(name);
        }

        public void ApplyOverrideConfiguration(Configuration overrideConfiguration)
        {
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
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
    }

    /// <summary>A touch event (the device makes them for taps).</summary>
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
        public int PointerCount => 1;

        public float GetX() => X;
        public float GetY() => Y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) => new MotionEvent(action, x, y, downTime, eventTime);

        public static MotionEvent Obtain(MotionEvent other) => new MotionEvent(other.Action, other.X, other.Y, other.DownTime, other.EventTime);

        public void Recycle()
        {
        }
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 1,
        AltOn = 2,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Num0 = 7,
        Num1 = 8,
        Num2 = 9,
        Num3 = 10,
        Num4 = 11,
        Num5 = 12,
        Num6 = 13,
        Num7 = 14,
        Num8 = 15,
        Num9 = 16,
        DpadUp = 19,
        DpadDown = 20,
        DpadLeft = 21,
        DpadRight = 22,
        DpadCenter = 23,
        Tab = 61,
        Space = 62,
        Enter = 66,
        Del = 67,
        Menu = 82,
        Search = 84,
        Escape = 111,
        NumpadEnter = 160,
    }

    public class KeyEvent : InputEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        public int RepeatCount => 0;
        public MetaKeyStates MetaState => MetaKeyStates.None;
        public bool IsShiftPressed => false;
    }

    /// <summary>Turns touch events into gestures; the stand-in reports a tap (down+up) as single tap confirmed, and double taps as DoubleTap.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener _listener;
        private long _lastUp = long.MinValue;
        private EventHandler<DoubleTapEventArgs> _doubleTap;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            _listener = listener;
        }

        public GestureDetector(IOnGestureListener listener)
        {
            _listener = listener;
        }

        public event EventHandler<DoubleTapEventArgs> DoubleTap
        {
            add => _doubleTap += value;
            remove => _doubleTap -= value;
        }

        public bool IsLongpressEnabled { get; set; } = true;

        public virtual bool OnTouchEvent(MotionEvent ev)
        {
            switch (ev.Action)
            {
                case MotionEventActions.Down:
                    return _listener?.OnDown(ev) ?? false;
                case MotionEventActions.Up:
                    var isDouble = ev.EventTime - _lastUp < 300;
                    _lastUp = ev.EventTime;
                    if (isDouble)
                    {
                        var handled = false;
                        if (_doubleTap != null)
                        {
                            var args = new DoubleTapEventArgs(true, ev);
                            _doubleTap(this, args);
                            handled = args.Handled;
                        }
                        if (_listener is IOnDoubleTapListener doubleTapListener)
                        {
                            handled |= doubleTapListener.OnDoubleTap(ev);
                        }
                        return handled;
                    }
                    var up = _listener?.OnSingleTapUp(ev) ?? false;
                    if (_listener is IOnDoubleTapListener confirmListener)
                    {
                        up |= confirmListener.OnSingleTapConfirmed(ev);
                    }
                    return up;
            }
            return false;
        }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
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
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    /// <summary>view.Animate(): property changes apply at once and the end action runs (posted).</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        private readonly List<Action<View>> _changes = new List<Action<View>>();
        private Action _endAction;
        private Action _startAction;
        private Animator.IAnimatorListener _listener;
        private bool _scheduled;

        internal ViewPropertyAnimator(View view)
        {
            _view = view;
        }

        public long Duration { get; private set; } = 300;

        public ViewPropertyAnimator Alpha(float value) => Change(v => v.Alpha = value);
        public ViewPropertyAnimator AlphaBy(float value) => Change(v => v.Alpha += value);
        public ViewPropertyAnimator ScaleX(float value) => Change(v => v.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Change(v => v.ScaleY = value);
        public ViewPropertyAnimator TranslationX(float value) => Change(v => v.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Change(v => v.TranslationY = value);
        public ViewPropertyAnimator TranslationYBy(float value) => Change(v => v.TranslationY += value);
        public ViewPropertyAnimator Rotation(float value) => Change(v => v.Rotation = value);
        public ViewPropertyAnimator RotationBy(float value) => Change(v => v.Rotation += value);
        public ViewPropertyAnimator X(float value) => Change(v => v.X = value);
        public ViewPropertyAnimator Y(float value) => Change(v => v.Y = value);

        public ViewPropertyAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public ViewPropertyAnimator SetStartDelay(long delay) => this;

        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator) => this;

        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener)
        {
            _listener = listener;
            return this;
        }

        public ViewPropertyAnimator WithEndAction(Action runnable)
        {
            _endAction = runnable;
            Schedule();
            return this;
        }

        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) => WithEndAction(runnable.Run);

        public ViewPropertyAnimator WithStartAction(Action runnable)
        {
            _startAction = runnable;
            Schedule();
            return this;
        }

        public ViewPropertyAnimator WithLayer() => this;

        public void Start() => Run();

        public void Cancel()
        {
            _changes.Clear();
            _endAction = null;
            _startAction = null;
        }

        private ViewPropertyAnimator Change(Action<View> change)
        {
            _changes.Add(change);
            Schedule();
            return this;
        }

        private void Schedule()
        {
            if (_scheduled)
            {
                return;
            }
            _scheduled = true;
            AndroidHost.Post(Run);
        }

        private void Run()
        {
            _scheduled = false;
            var changes = _changes.ToList();
            var start = _startAction;
            var end = _endAction;
            var listener = _listener;
            _changes.Clear();
            _startAction = null;
            _endAction = null;
            start?.Invoke();
            listener?.OnAnimationStart(null);
            foreach (var change in changes)
            {
                change(_view);
            }
            listener?.OnAnimationEnd(null);
            end?.Invoke();
        }
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public int Width => 1080;
        public int Height => 1920;

        public void GetSize(Point outSize)
        {
            outSize.X = 1080;
            outSize.Y = 1920;
        }

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
        }
    }
}
