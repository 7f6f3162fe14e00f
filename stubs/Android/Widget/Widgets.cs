// Stand-in for Mono.Android's android.widget layouts and simple widgets: ImageView, Linear/Relative/Frame layouts, scroll views, pickers, seek/progress bars, SearchView, Space, Toast.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>Shows a drawable; keeps it (and tint, alpha, scale type).</summary>
    public class ImageView : View
    {
        private Drawable _drawable;

        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
            {
                var src = attrs.GetAttributeValue(ResourceStore.AndroidNamespace, "src") ?? attrs.GetAttributeValue(ResourceStore.AutoNamespace, "srcCompat");
                if (src != null)
                {
                    _drawable = LayoutInflater.DrawableFromAttribute(context, src);
                    ImageResourceId = ResourceStore.ReferenceId(src);
                }
                AdjustViewBounds = AttrString(attrs, "adjustViewBounds") == "true";
                var scale = AttrString(attrs, "scaleType");
                if (scale != null)
                {
                    ScaleType = ScaleType.FromName(scale);
                }
            }
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Drawable Drawable => _drawable;

        /// <summary>The resource id last set through SetImageResource or android:src (stand-in: for printing), 0 if none.</summary>
        public int ImageResourceId { get; private set; }

        public bool AdjustViewBounds { get; set; }

        public ColorStateList ImageTintList { get; set; }

        public PorterDuff.Mode ImageTintMode { get; set; }

        public ScaleType ScaleType { get; set; } = ScaleType.FitCenter;

        public int ImageAlpha { get; set; } = 255;

        public ColorFilter ColorFilter { get; private set; }

        public int MaxHeight { get; set; } = int.MaxValue;

        public int MaxWidth { get; set; } = int.MaxValue;

        public Android.Net.Uri ImageUri { get; private set; }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            _drawable = drawable;
            ImageResourceId = 0;
        }

        public virtual void SetImageResource(int resId)
        {
            _drawable = resId == 0 ? null : Resources.GetDrawable(resId);
            ImageResourceId = resId;
        }

        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));

        public virtual void SetImageURI(Android.Net.Uri uri)
        {
            ImageUri = uri;
            SetImageDrawable(uri == null ? null : new BitmapDrawable(Resources, Bitmap.CreateBitmap(48, 48, Bitmap.Config.Argb8888)) { ResourceName = uri.ToString() });
        }

        public void SetAlpha(int alpha) => ImageAlpha = alpha;

        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;

        public void ClearColorFilter() => ColorFilter = null;

        public void SetScaleType(ScaleType scaleType) => ScaleType = scaleType;
    }

    public sealed class ScaleType : Java.Lang.Object
    {
        private readonly string _name;

        private ScaleType(string name)
        {
            _name = name;
        }

        public static ScaleType Center { get; } = new ScaleType("center");
        public static ScaleType CenterCrop { get; } = new ScaleType("centerCrop");
        public static ScaleType CenterInside { get; } = new ScaleType("centerInside");
        public static ScaleType FitCenter { get; } = new ScaleType("fitCenter");
        public static ScaleType FitEnd { get; } = new ScaleType("fitEnd");
        public static ScaleType FitStart { get; } = new ScaleType("fitStart");
        public static ScaleType FitXy { get; } = new ScaleType("fitXY");
        public static ScaleType Matrix { get; } = new ScaleType("matrix");

        internal static ScaleType FromName(string name) =>
            new[] { Center, CenterCrop, CenterInside, FitCenter, FitEnd, FitStart, FitXy, Matrix }.FirstOrDefault(s => s._name == name) ?? FitCenter;

        public override string ToString() => _name;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
            Focusable = true;
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "focusable") == null)
            {
                Focusable = true;
            }
            if (attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "clickable") == null)
            {
                Clickable = true;
            }
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    /// <summary>Children in a row or column; layout params with weight and gravity.</summary>
    public class LinearLayout : ViewGroup
    {
        public const int ShowDividerNone = 0;
        public const int ShowDividerBeginning = 1;
        public const int ShowDividerMiddle = 2;
        public const int ShowDividerEnd = 4;

        public LinearLayout(Context context)
            : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
            {
                Orientation = AttrString(attrs, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                var gravity = AttrString(attrs, "gravity");
                if (gravity != null)
                {
                    Gravity = ParseGravity(gravity);
                }
                var weightSum = AttrString(attrs, "weightSum");
                if (weightSum != null && float.TryParse(weightSum, NumberStyles.Float, CultureInfo.InvariantCulture, out var sum))
                {
                    WeightSum = sum;
                }
            }
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public GravityFlags Gravity { get; set; }

        public float WeightSum { get; set; } = -1f;

        public int ShowDividers { get; set; }

        public Drawable DividerDrawable { get; set; }

        public bool BaselineAligned { get; set; } = true;

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public void SetHorizontalGravity(GravityFlags horizontalGravity) => Gravity = horizontalGravity;

        public void SetVerticalGravity(GravityFlags verticalGravity) => Gravity = verticalGravity;

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Horizontal ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        internal static GravityFlags ParseGravity(string value)
        {
            var result = GravityFlags.NoGravity;
            if (int.TryParse(value, out var number))
            {
                return (GravityFlags)number;
            }
            foreach (var part in value.Split('|'))
            {
                switch (part.Trim())
                {
                    case "top": result |= GravityFlags.Top; break;
                    case "bottom": result |= GravityFlags.Bottom; break;
                    case "left": result |= GravityFlags.Left; break;
                    case "right": result |= GravityFlags.Right; break;
                    case "start": result |= GravityFlags.Start; break;
                    case "end": result |= GravityFlags.End; break;
                    case "center": result |= GravityFlags.Center; break;
                    case "center_vertical": result |= GravityFlags.CenterVertical; break;
                    case "center_horizontal": result |= GravityFlags.CenterHorizontal; break;
                    case "fill": result |= GravityFlags.Fill; break;
                    case "fill_vertical": result |= GravityFlags.FillVertical; break;
                    case "fill_horizontal": result |= GravityFlags.FillHorizontal; break;
                }
            }
            return result;
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight)
                : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams p)
                : base(p)
            {
                if (p is LayoutParams other)
                {
                    Weight = other.Weight;
                    Gravity = other.Gravity;
                }
            }

            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
                var weight = Read(c, attrs, "layout_weight");
                if (weight != null && float.TryParse(weight, NumberStyles.Float, CultureInfo.InvariantCulture, out var w))
                {
                    Weight = w;
                }
                var gravity = Read(c, attrs, "layout_gravity");
                Gravity = gravity == null ? (GravityFlags)(-1) : ParseGravity(gravity);
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public TableLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        public void SetColumnStretchable(int columnIndex, bool isStretchable)
        {
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context)
            : base(context)
        {
        }

        public TableRow(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    /// <summary>Radio buttons of which one is checked.</summary>
    public class RadioGroup : LinearLayout
    {
        private bool _updating;

        public RadioGroup(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "orientation") == null)
            {
                Orientation = Orientation.Vertical;
            }
            var checkedButton = attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "checkedButton");
            if (checkedButton != null)
            {
                CheckedRadioButtonId = LayoutInflater.ResolveIdReference(checkedButton);
            }
        }

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            if (id != NoId && id == CheckedRadioButtonId)
            {
                return;
            }
            if (id == NoId)
            {
                ClearCheck();
                return;
            }
            if (FindViewById(id) is RadioButton radio)
            {
                radio.Checked = true;
            }
            SetCheckedId(id);
        }

        public void ClearCheck()
        {
            _updating = true;
            foreach (var radio in Radios())
            {
                radio.Checked = false;
            }
            _updating = false;
            SetCheckedId(NoId);
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (child is RadioButton radio && radio.Checked)
            {
                OnChildChecked(radio);
            }
            else if (child is RadioButton pending && pending.Id == CheckedRadioButtonId && CheckedRadioButtonId != NoId)
            {
                _updating = true;
                pending.Checked = true;
                _updating = false;
            }
        }

        internal void OnChildChecked(RadioButton radio)
        {
            if (_updating)
            {
                return;
            }
            _updating = true;
            foreach (var other in Radios())
            {
                if (other != radio)
                {
                    other.Checked = false;
                }
            }
            _updating = false;
            SetCheckedId(radio.Id);
        }

        private IEnumerable<RadioButton> Radios() => Children.OfType<RadioButton>().ToList();

        private void SetCheckedId(int id)
        {
            if (CheckedRadioButtonId == id)
            {
                return;
            }
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    /// <summary>Children relative to each other (rules kept, not applied).</summary>
    public class RelativeLayout : ViewGroup
    {
        public const int True = -1;

        public RelativeLayout(Context context)
            : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var gravity = attrs == null ? null : AttrString(attrs, "gravity");
            if (gravity != null)
            {
                Gravity = LinearLayout.ParseGravity(gravity);
            }
        }

        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public GravityFlags Gravity { get; set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            private readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams p)
                : base(p)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
            }

            public void AddRule(LayoutRules verb) => _rules[verb] = True;

            public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;

            public void RemoveRule(LayoutRules verb) => _rules.Remove(verb);

            public int[] GetRules()
            {
                var rules = new int[22];
                foreach (var pair in _rules)
                {
                    if ((int)pair.Key < rules.Length)
                    {
                        rules[(int)pair.Key] = pair.Value;
                    }
                }
                return rules;
            }
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignBaseline = 4,
        AlignLeft = 5,
        AlignTop = 6,
        AlignRight = 7,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15,
        StartOf = 16,
        EndOf = 17,
        AlignStart = 18,
        AlignEnd = 19,
        AlignParentStart = 20,
        AlignParentEnd = 21,
    }

    /// <summary>Children stacked on each other; layout params with gravity.</summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public GravityFlags ForegroundGravity { get; set; }

        public bool MeasureAllChildren { get; set; }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity)
                : base(width, height)
            {
                Gravity = gravity;
            }

            public LayoutParams(ViewGroup.LayoutParams p)
                : base(p)
            {
                if (p is LayoutParams other)
                {
                    Gravity = other.Gravity;
                }
            }

            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
                var gravity = Read(c, attrs, "layout_gravity");
                Gravity = gravity == null ? (GravityFlags)(-1) : LinearLayout.ParseGravity(gravity);
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    /// <summary>A vertically scrolling frame; scroll position kept.</summary>
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context)
            : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            FillViewport = attrs != null && AttrString(attrs, "fillViewport") == "true";
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool FillViewport { get; set; }

        public bool SmoothScrollingEnabled { get; set; } = true;

        public void ScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);

        public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);

        public bool FullScroll(FocusSearchDirection direction)
        {
            ScrollY = direction == FocusSearchDirection.Up ? 0 : Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height);
            return true;
        }

        public bool PageScroll(FocusSearchDirection direction) => FullScroll(direction);

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public class ScrollChangeEventArgs : EventArgs
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context)
            : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public bool FillViewport { get; set; }

        public void ScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }

        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);

        public bool FullScroll(FocusSearchDirection direction) => true;
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context)
            : base(context)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context)
            : base(context)
        {
        }

        public GridLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int ColumnCount { get; set; }

        public int RowCount { get; set; }
    }

    /// <summary>An empty view taking room.</summary>
    public sealed class Space : View
    {
        public Space(Context context)
            : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public Space(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }
    }

    /// <summary>Progress value and range.</summary>
    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context)
            : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
            {
                if (int.TryParse(AttrString(attrs, "max"), out var max))
                {
                    Max = max;
                }
                if (int.TryParse(AttrString(attrs, "progress"), out var progress))
                {
                    _progress = progress;
                }
                var indeterminate = AttrString(attrs, "indeterminate");
                Indeterminate = indeterminate == "true";
            }
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int Max { get; set; } = 100;

        public int Min { get; set; }

        public bool Indeterminate { get; set; }

        public int SecondaryProgress { get; set; }

        public ColorStateList ProgressTintList { get; set; }

        public ColorStateList IndeterminateTintList { get; set; }

        public ColorStateList ProgressBackgroundTintList { get; set; }

        public Drawable ProgressDrawable { get; set; }

        public Drawable IndeterminateDrawable { get; set; }

        public virtual int Progress
        {
            get => _progress;
            set => SetProgressInternal(value, false);
        }

        public void SetProgress(int progress, bool animate) => SetProgressInternal(progress, false);

        public void IncrementProgressBy(int diff) => SetProgressInternal(_progress + diff, false);

        internal virtual void SetProgressInternal(int progress, bool fromUser)
        {
            var clamped = Math.Max(Min, Math.Min(Max, progress));
            if (clamped == _progress)
            {
                return;
            }
            _progress = clamped;
            OnProgressRefresh(clamped, fromUser);
        }

        internal virtual void OnProgressRefresh(int progress, bool fromUser)
        {
        }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context)
            : base(context)
        {
            Focusable = true;
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Focusable = true;
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
        }

        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Drawable Thumb { get; set; }

        public ColorStateList ThumbTintList { get; set; }

        public int ThumbOffset { get; set; }

        public int KeyProgressIncrement { get; set; } = 1;

        public void SetThumb(Drawable thumb) => Thumb = thumb;
    }

    /// <summary>A draggable progress; ProgressChanged reports whether the user moved it.</summary>
    public class SeekBar : AbsSeekBar
    {
        private IOnSeekBarChangeListener _listener;

        public SeekBar(Context context)
            : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;

        /// <summary>Moves the thumb as a user drag does (start/stop tracking and a from-user change); stand-in for the device.</summary>
        public void DragTo(int progress)
        {
            _listener?.OnStartTrackingTouch(this);
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            SetProgressInternal(progress, true);
            _listener?.OnStopTrackingTouch(this);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        internal override void OnProgressRefresh(int progress, bool fromUser)
        {
            _listener?.OnProgressChanged(this, progress, fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, fromUser));
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }

    public class RatingBar : AbsSeekBar
    {
        public RatingBar(Context context)
            : base(context)
        {
        }

        public RatingBar(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public float Rating { get; set; }

        public int NumStars { get; set; } = 5;
    }

    /// <summary>A value in a range (optionally shown as strings); user changes raise ValueChanged.</summary>
    public class NumberPicker : LinearLayout
    {
        private int _value;
        private string[] _displayed;
        private IOnValueChangeListener _listener;

        public NumberPicker(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public NumberPicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Orientation = Orientation.Vertical;
        }

        protected NumberPicker(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool WrapSelectorWheel { get; set; } = true;

        public long LongPressUpdateInterval { get; private set; } = 300;

        public int Value
        {
            get => _value;
            set => _value = Math.Max(MinValue, Math.Min(MaxValue, value));
        }

        /// <summary>The shown text of the current value (displayed value or the number).</summary>
        public string DisplayedValue => _displayed != null && _value - MinValue >= 0 && _value - MinValue < _displayed.Length ? _displayed[_value - MinValue] : _value.ToString(CultureInfo.InvariantCulture);

        public string[] GetDisplayedValues() => _displayed;

        public void SetDisplayedValues(string[] displayedValues) => _displayed = displayedValues;

        public void SetOnLongPressUpdateInterval(long intervalMillis) => LongPressUpdateInterval = intervalMillis;

        public void SetOnValueChangedListener(IOnValueChangeListener onValueChangedListener) => _listener = onValueChangedListener;

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        /// <summary>Changes the value as the user's scroll does (listeners notified); stand-in for the device and the pickers.</summary>
        public void ChangeValueByUser(int value)
        {
            var old = _value;
            Value = value;
            if (old != _value)
            {
                _listener?.OnValueChange(this, old, _value);
                ValueChanged?.Invoke(this, new ValueChangeEventArgs(this, old, _value));
            }
        }

        public interface IOnValueChangeListener : IJavaObject
        {
            void OnValueChange(NumberPicker picker, int oldVal, int newVal);
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(NumberPicker picker, int oldVal, int newVal)
            {
                Picker = picker;
                OldVal = oldVal;
                NewVal = newVal;
            }

            public NumberPicker Picker { get; }
            public int OldVal { get; }
            public int NewVal { get; }
        }
    }

    /// <summary>A date (year, 0-based month, day) within min/max; changes raise DateChanged and the Init listener.</summary>
    public class DatePicker : FrameLayout
    {
        private int _year = 1970;
        private int _month;
        private int _day = 1;
        private IOnDateChangedListener _listener;

        public DatePicker(Context context)
            : base(context)
        {
            InitToday();
        }

        public DatePicker(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InitToday();
        }

        protected DatePicker(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            InitToday();
        }

        public int Year => _year;

        public int Month => _month;

        public int DayOfMonth => _day;

        /// <summary>Earliest date, milliseconds since 1970 UTC.</summary>
        public long MinDate { get; set; } = new DateTimeOffset(1900, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();

        public long MaxDate { get; set; } = new DateTimeOffset(2100, 12, 31, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();

        public bool CalendarViewShown { get; set; }

        public bool SpinnersShown { get; set; } = true;

        public int FirstDayOfWeek { get; set; } = 1;

        public event EventHandler<DateChangedEventArgs> DateChanged;

        public virtual void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            SetDate(year, monthOfYear, dayOfMonth);
            _listener = onDateChangedListener;
        }

        public virtual void UpdateDate(int year, int month, int dayOfMonth)
        {
            if (SetDate(year, month, dayOfMonth))
            {
                Notify();
            }
        }

        public void SetOnDateChangedListener(IOnDateChangedListener onDateChangedListener) => _listener = onDateChangedListener;

        private void InitToday()
        {
            var now = DateTime.Now;
            _year = now.Year;
            _month = now.Month - 1;
            _day = now.Day;
        }

        private bool SetDate(int year, int month, int day)
        {
            var date = new DateTime(year, 1, 1).AddMonths(month).AddDays(day - 1);
            var millis = new DateTimeOffset(date, TimeSpan.Zero).ToUnixTimeMilliseconds();
            if (millis < MinDate)
            {
                date = DateTimeOffset.FromUnixTimeMilliseconds(MinDate).UtcDateTime.Date;
            }
            else if (millis > MaxDate)
            {
                date = DateTimeOffset.FromUnixTimeMilliseconds(MaxDate).UtcDateTime.Date;
            }
            var changed = date.Year != _year || date.Month - 1 != _month || date.Day != _day;
            _year = date.Year;
            _month = date.Month - 1;
            _day = date.Day;
            return changed;
        }

        private void Notify()
        {
            _listener?.OnDateChanged(this, _year, _month, _day);
            DateChanged?.Invoke(this, new DateChangedEventArgs(_year, _month, _day));
        }

        public interface IOnDateChangedListener : IJavaObject
        {
            void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }

        public class DateChangedEventArgs : EventArgs
        {
            public DateChangedEventArgs(int year, int monthOfYear, int dayOfMonth)
            {
                Year = year;
                MonthOfYear = monthOfYear;
                DayOfMonth = dayOfMonth;
            }

            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
        }
    }

    /// <summary>A time as three number pickers (hour 1-12, minute 0-59, AM/PM) in spinner mode; changes raise TimeChanged.</summary>
    public class TimePicker : FrameLayout
    {
        private readonly NumberPicker _hour;
        private readonly NumberPicker _minute;
        private readonly NumberPicker _amPm;
        private bool _is24Hour;
        private IOnTimeChangedListener _listener;

        public TimePicker(Context context)
            : this(context, null)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs, defStyleAttr, 0)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            _hour = new NumberPicker(context) { MinValue = 1, MaxValue = 12 };
            _minute = new NumberPicker(context) { MinValue = 0, MaxValue = 59 };
            _amPm = new NumberPicker(context) { MinValue = 0, MaxValue = 1 };
            _amPm.SetDisplayedValues(new[] { "AM", "PM" });
            row.AddView(_hour);
            row.AddView(_minute);
            row.AddView(_amPm);
            AddView(row);
            var now = DateTime.Now;
            SetHour(now.Hour);
            _minute.Value = now.Minute;
            _hour.ValueChanged += (s, e) => OnTimeChanged();
            _minute.ValueChanged += (s, e) => OnTimeChanged();
            _amPm.ValueChanged += (s, e) => OnTimeChanged();
        }

        protected TimePicker(IntPtr javaReference, JniHandleOwnership transfer)
            : this(Android.App.Application.Context, null)
        {
        }

        public Java.Lang.Integer CurrentHour
        {
            get => new Java.Lang.Integer(Hour);
            set
            {
                SetHour(value.IntValue());
                OnTimeChanged();
            }
        }

        public Java.Lang.Integer CurrentMinute
        {
            get => new Java.Lang.Integer(_minute.Value);
            set
            {
                _minute.Value = value.IntValue();
                OnTimeChanged();
            }
        }

        public int Hour
        {
            get => _is24Hour ? _hour.Value : (_hour.Value % 12) + (_amPm.Value == 1 ? 12 : 0);
            set => CurrentHour = new Java.Lang.Integer(value);
        }

        public int Minute
        {
            get => _minute.Value;
            set => CurrentMinute = new Java.Lang.Integer(value);
        }

        public bool Is24HourView => _is24Hour;

        public void SetIs24HourView(Java.Lang.Boolean is24HourView)
        {
            var hour = Hour;
            _is24Hour = is24HourView.BooleanValue();
            _hour.MinValue = _is24Hour ? 0 : 1;
            _hour.MaxValue = _is24Hour ? 23 : 12;
            _amPm.Visibility = _is24Hour ? ViewStates.Gone : ViewStates.Visible;
            SetHour(hour);
        }

        public void SetOnTimeChangedListener(IOnTimeChangedListener onTimeChangedListener) => _listener = onTimeChangedListener;

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        private void SetHour(int hour24)
        {
            if (_is24Hour)
            {
                _hour.Value = hour24;
                return;
            }
            var hour12 = hour24 % 12;
            _hour.Value = hour12 == 0 ? 12 : hour12;
            _amPm.Value = hour24 >= 12 ? 1 : 0;
        }

        private void OnTimeChanged()
        {
            _listener?.OnTimeChanged(this, Hour, Minute);
            TimeChanged?.Invoke(this, new TimeChangedEventArgs(this, Hour, Minute));
        }

        public interface IOnTimeChangedListener : IJavaObject
        {
            void OnTimeChanged(TimePicker view, int hourOfDay, int minute);
        }

        public class TimeChangedEventArgs : EventArgs
        {
            public TimeChangedEventArgs(TimePicker view, int hourOfDay, int minute)
            {
                View = view;
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public TimePicker View { get; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    /// <summary>A search field: an inner EditText whose text changes raise QueryTextChange; its editor action submits.</summary>
    public class SearchView : LinearLayout
    {
        private readonly EditText _query;
        private IOnQueryTextListener _listener;

        public SearchView(Context context)
            : this(context, null)
        {
        }

        public SearchView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public SearchView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            _query = new EditText(context) { Id = LayoutInflater.ResolveIdReference("@+id/search_src_text") };
            _query.ImeOptions = ImeAction.Search;
            AddView(_query);
            _query.TextChanged += (s, e) => OnQueryChanged();
            _query.EditorAction += (s, e) =>
            {
                Submit();
                e.Handled = true;
            };
            if (attrs != null)
            {
                var hint = AttrString(attrs, "queryHint");
                if (hint != null)
                {
                    _query.Hint = hint;
                }
            }
        }

        protected SearchView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _query = new EditText(Context);
        }

        public string Query => _query.Text;

        public Java.Lang.ICharSequence QueryFormatted => _query.TextFormatted;

        public string QueryHint
        {
            get => _query.Hint;
            set => _query.Hint = value;
        }

        public bool SubmitButtonEnabled { get; set; }

        public bool Iconified { get; set; } = true;

        public bool IconifiedByDefault { get; set; } = true;

        public int MaxWidth { get; set; }

        public ImeAction ImeOptions
        {
            get => _query.ImeOptions;
            set => _query.ImeOptions = value;
        }

        public void SetQueryHint(string hint) => _query.Hint = hint;

        public void SetIconifiedByDefault(bool iconified) => IconifiedByDefault = iconified;

        public void SetQuery(string query, bool submit)
        {
            _query.Text = query;
            if (submit)
            {
                Submit();
            }
        }

        public void SetOnQueryTextListener(IOnQueryTextListener listener) => _listener = listener;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public event EventHandler<CloseEventArgs> Close;

        private void OnQueryChanged()
        {
            _listener?.OnQueryTextChange(Query);
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, Query));
        }

        private void Submit()
        {
            if (_listener != null && _listener.OnQueryTextSubmit(Query))
            {
                return;
            }
            QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, Query));
        }

        public interface IOnQueryTextListener : IJavaObject
        {
            bool OnQueryTextChange(string newText);
            bool OnQueryTextSubmit(string query);
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }
            public string Query { get; }
        }

        public class CloseEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }
    }

    /// <summary>A short message; shown toasts are recorded in AndroidHost.Toasts.</summary>
    public class Toast : Java.Lang.Object
    {
        private string _text;

        public Toast(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public ToastLength Duration { get; set; }

        public View View { get; set; }

        public GravityFlags Gravity { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { _text = text, Duration = duration };

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.Resources.GetString(resId), duration);

        public void SetText(string text) => _text = text;

        public void SetText(int resId) => _text = Context.Resources.GetString(resId);

        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) => Gravity = gravity;

        public void Show()
        {
            var text = _text;
            if (text == null && View != null)
            {
                text = (View as TextView)?.Text ?? View.FindViewById<TextView>(Android.Resource.Id.Message)?.Text;
            }
            lock (AndroidHost.Toasts)
            {
                AndroidHost.Toasts.Add(text ?? string.Empty);
            }
        }

        public void Cancel()
        {
        }
    }
}
