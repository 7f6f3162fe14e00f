// Stand-in for the support library's android.support.constraint.ConstraintLayout (Xamarin namespace Android.Support.Constraints): a plain container; plus the namespaces the app imports without using a type.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.Constraints
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Support.Constraint
{
    public static class NamespacePlaceholder { }
}

namespace Android.Support.V7.Content
{
    public static class NamespacePlaceholder { }
}
