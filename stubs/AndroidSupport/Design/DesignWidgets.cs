// Stand-in for the design library's android.support.design.widget TextInputLayout, TextInputEditText, FloatingActionButton, AppBarLayout, CoordinatorLayout and Snackbar-free containers: kept state only.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    /// <summary>Wraps an EditText; keeps the hint, the error text and their flags.</summary>
    public class TextInputLayout : LinearLayout
    {
        private string _hint;
        private string _error;

        public TextInputLayout(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public TextInputLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            _hint = attrs?.GetAttributeValue("http://schemas.android.com/apk/res/android", "hint");
            if (_hint != null && _hint.StartsWith("@", StringComparison.Ordinal))
            {
                _hint = null;
            }
        }

        public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context, attrs)
        {
        }

        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public EditText EditText { get; private set; }

        public string Hint
        {
            get { return _hint ?? EditText?.Hint; }
            set { _hint = value; }
        }

        public bool HintEnabled { get; set; } = true;

        public bool HintAnimationEnabled { get; set; } = true;

        public bool ErrorEnabled { get; set; }

        public string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                if (!string.IsNullOrEmpty(value))
                {
                    ErrorEnabled = true;
                }
            }
        }

        public bool CounterEnabled { get; set; }

        public int CounterMaxLength { get; set; }

        public bool PasswordVisibilityToggleEnabled { get; set; }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (child is EditText editText && EditText == null)
            {
                EditText = editText;
            }
            base.AddView(child, index, @params);
        }

        public void SetHintTextAppearance(int resId)
        {
        }

        public void SetErrorTextAppearance(int resId)
        {
        }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>A round action button; Show/Hide toggle its visibility at once.</summary>
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected FloatingActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList BackgroundTintList { get; set; }

        public float CompatElevation { get; set; }

        public int Size { get; set; }

        public void Show()
        {
            Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            Visibility = ViewStates.Gone;
        }
    }

    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
        protected AppBarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void SetExpanded(bool expanded)
        {
        }

        public void SetExpanded(bool expanded, bool animate)
        {
        }
    }

    public class CoordinatorLayout : FrameLayout
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CollapsingToolbarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Title { get; set; }
    }
}
