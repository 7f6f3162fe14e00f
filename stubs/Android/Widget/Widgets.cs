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
    public class ImageView : View
    {
        private Drawable _drawable;
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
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
            }
        }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Drawable Drawable => _drawable;
        public int ImageResourceId { get; private set; }
        public bool AdjustViewBounds { get; set; }
        public ColorStateList ImageTintList { get; set; }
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
        /// <summary>
        /// Empty body in this stub, so the alpha is ignored; in Android the int overload of
        /// setAlpha sets the image alpha, as setImageAlpha does, and redraws the view.
        /// </summary>
        public void SetAlpha(int alpha) { }
        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
    }
    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
            Focusable = true;
            Clickable = true;
        }
        public ImageButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "focusable") == null) { Focusable = true; }
            if (attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "clickable") == null) { Clickable = true; }
        }
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
            {
                Orientation = AttrString(attrs, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                var gravity = AttrString(attrs, "gravity");
                if (gravity != null) { Gravity = ParseGravity(gravity); }
            }
        }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Orientation Orientation { get; set; }
        /// <summary>
        /// Stays at no gravity here when the XML gives none, whereas Android's LinearLayout starts
        /// with start|top gravity.
        /// </summary>
        public GravityFlags Gravity { get; set; }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() =>
            Orientation == Orientation.Horizontal ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        internal static GravityFlags ParseGravity(string value)
        {
            var result = GravityFlags.NoGravity;
            if (int.TryParse(value, out var number)) { return (GravityFlags)number; }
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
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p)
                : base(p)
            {
                if (p is LayoutParams other)
                {
                    Weight = other.Weight;
                    Gravity = other.Gravity;
                }
            }
            /// <summary>
            /// Reads only layout_gravity beyond the base attributes, so a layout_weight given in
            /// XML is never picked up and Weight stays 0; Android's LinearLayout.LayoutParams reads
            /// layout_weight from the attributes.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
                var gravity = Read(c, attrs, "layout_gravity");
                Gravity = gravity == null ? (GravityFlags)(-1) : ParseGravity(gravity);
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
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
    }
    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var gravity = attrs == null ? null : AttrString(attrs, "gravity");
            if (gravity != null) { Gravity = LinearLayout.ParseGravity(gravity); }
        }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public GravityFlags Gravity { get; set; }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            /// <summary>
            /// Takes only what the base class reads; rule attributes such as layout_below or
            /// layout_alignParentTop are not parsed here, while Android's
            /// RelativeLayout.LayoutParams turns them into layout rules.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }
    }
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams ? p : new LayoutParams(p);
        protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p)
                : base(p)
            {
                if (p is LayoutParams other) { Gravity = other.Gravity; }
            }
            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
                var gravity = Read(c, attrs, "layout_gravity");
                Gravity = gravity == null ? (GravityFlags)(-1) : LinearLayout.ParseGravity(gravity);
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected HorizontalScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    public sealed class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Space(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
    public class ProgressBar : View
    {
        private int _progress;
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
            {
                if (int.TryParse(AttrString(attrs, "max"), out var max)) { Max = max; }
                // The XML progress is stored as given, without clamping to 0..Max, unlike Android,
                // which clamps it the way setProgress does.
                if (int.TryParse(AttrString(attrs, "progress"), out var progress)) { _progress = progress; }
            }
        }
        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Setting Max here leaves the current progress as it is; Android's setMax lowers any
        /// progress above the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;
        public virtual int Progress
        {
            get { return _progress; }
            set { SetProgressInternal(value, false); }
        }
        internal virtual void SetProgressInternal(int progress, bool fromUser)
        {
            var clamped = Math.Max(0, Math.Min(Max, progress));
            if (clamped == _progress) { return; }
            _progress = clamped;
            OnProgressRefresh(clamped, fromUser);
        }
        internal virtual void OnProgressRefresh(int progress, bool fromUser) { }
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
        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        internal override void OnProgressRefresh(int progress, bool fromUser) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, fromUser));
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
    }
    public class NumberPicker : LinearLayout
    {
        private int _value;
        private string[] _displayed;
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
        protected NumberPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Changing MinValue or MaxValue does not pull Value back into the new range here, while
        /// Android's setMinValue and setMaxValue do.
        /// </summary>
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public long LongPressUpdateInterval { get; private set; } = 300;
        public int Value
        {
            get { return _value; }
            set { _value = Math.Max(MinValue, Math.Min(MaxValue, value)); }
        }
        public string[] GetDisplayedValues() => _displayed;
        public void SetDisplayedValues(string[] displayedValues) => _displayed = displayedValues;
        public void SetOnLongPressUpdateInterval(long intervalMillis) => LongPressUpdateInterval = intervalMillis;
        /// <summary>
        /// Nothing in this stub raises ValueChanged, so handlers attached to it, such as
        /// TimePicker's, never run; Android raises it when the user changes the value.
        /// </summary>
        public event EventHandler<ValueChangeEventArgs> ValueChanged;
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
        public DatePicker(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public DatePicker(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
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
        public long MinDate { get; set; } = new DateTimeOffset(1900, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
        public long MaxDate { get; set; } = new DateTimeOffset(2100, 12, 31, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
        public event EventHandler<DateChangedEventArgs> DateChanged;
        public virtual void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            SetDate(year, monthOfYear, dayOfMonth);
            _listener = onDateChangedListener;
        }
        public virtual void UpdateDate(int year, int month, int dayOfMonth)
        {
            if (SetDate(year, month, dayOfMonth)) { Notify(); }
        }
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
            if (millis < MinDate) { date = DateTimeOffset.FromUnixTimeMilliseconds(MinDate).UtcDateTime.Date; }
            else if (millis > MaxDate) { date = DateTimeOffset.FromUnixTimeMilliseconds(MaxDate).UtcDateTime.Date; }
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
    public class TimePicker : FrameLayout
    {
        private readonly NumberPicker _hour;
        private readonly NumberPicker _minute;
        private readonly NumberPicker _amPm;
        private bool _is24Hour;
        public TimePicker(Context context) : this(context, null) { }
        public TimePicker(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TimePicker(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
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
        protected TimePicker(IntPtr javaReference, JniHandleOwnership transfer) : this(Android.App.Application.Context, null) { }
        public Java.Lang.Integer CurrentHour
        {
            get { return new Java.Lang.Integer(Hour); }
            // Raises TimeChanged even when the hour is unchanged, and CurrentMinute does the same
            // for minutes; Android's setters return early without a callback when the value
            // already matches.
            set
            {
                SetHour(value.IntValue());
                OnTimeChanged();
            }
        }
        public Java.Lang.Integer CurrentMinute
        {
            get { return new Java.Lang.Integer(_minute.Value); }
            set
            {
                _minute.Value = value.IntValue();
                OnTimeChanged();
            }
        }
        public int Hour
        {
            get { return _is24Hour ? _hour.Value : (_hour.Value % 12) + (_amPm.Value == 1 ? 12 : 0); }
            set { CurrentHour = new Java.Lang.Integer(value); }
        }
        public int Minute
        {
            get { return _minute.Value; }
            set { CurrentMinute = new Java.Lang.Integer(value); }
        }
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
        private void OnTimeChanged() => TimeChanged?.Invoke(this, new TimeChangedEventArgs(this, Hour, Minute));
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
    public class SearchView : LinearLayout
    {
        private readonly EditText _query;
        public SearchView(Context context) : this(context, null) { }
        public SearchView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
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
                if (hint != null) { _query.Hint = hint; }
            }
        }
        protected SearchView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _query = new EditText(Context);
        }
        public string Query => _query.Text;
        public void SetQueryHint(string hint) => _query.Hint = hint;
        /// <summary>
        /// Only stored here; nothing shows or hides a submit button, as Android's
        /// setSubmitButtonEnabled does.
        /// </summary>
        public bool SubmitButtonEnabled { get; set; }
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        private void OnQueryChanged() => QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, Query));
        /// <summary>
        /// Raises QueryTextSubmit even for an empty or blank query; Android submits only when the
        /// trimmed query is not empty.
        /// </summary>
        private void Submit() => QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, Query));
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
    }
}
