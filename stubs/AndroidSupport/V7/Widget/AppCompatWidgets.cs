// Stand-in for AppCompat's android.support.v7.widget AppCompat* widgets: the framework widgets plus the kept support tint.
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
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Only stored here; the support library applies the tint to the button's background.
        /// </summary>
        public ColorStateList SupportBackgroundTintList { get; set; }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
