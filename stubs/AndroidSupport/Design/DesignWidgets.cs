// Stand-in for the design library's android.support.design.widget.TextInputLayout: wraps an EditText and keeps the hint.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class TextInputLayout : LinearLayout
    {
        private string _hint;

        public TextInputLayout(Context context) : base(context) => Orientation = Orientation.Vertical;
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) => Orientation = Orientation.Vertical;
        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public EditText EditText { get; private set; }

        public string Hint
        {
            get { return _hint ?? EditText?.Hint; }
            set { _hint = value; }
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            // A second EditText is added as a plain child here, while the library throws when it
            // already holds one.
            EditText = EditText ?? child as EditText;
            base.AddView(child, index, @params);
        }
    }
}
