// Stand-in for AppCompat's android.support.v7.widget AppCompat* widgets and CardView: the framework widgets plus the kept support tint.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList SupportBackgroundTintList { get; set; }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList SupportBackgroundTintList { get; set; }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList SupportBackgroundTintList { get; set; }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList SupportImageTintList { get; set; }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList SupportBackgroundTintList { get; set; }
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList SupportButtonTintList { get; set; }
    }

    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context) { }
        public AppCompatRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ColorStateList SupportButtonTintList { get; set; }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected SwitchCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>A card container; elevation and corners are kept, not drawn.</summary>
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public float CardElevation { get; set; }

        public float Radius { get; set; }

        public bool UseCompatPadding { get; set; }

        public bool PreventCornerOverlap { get; set; } = true;

        public void SetCardBackgroundColor(int color)
        {
        }
    }
}
