// Stand-in for the support library's android.support.constraint.ConstraintLayout (Xamarin namespace Android.Support.Constraints): a plain container, constraints are not solved.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.Constraints
{
    /// <summary>Holds its children; positions are not computed.</summary>
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Layout parameters of a child; the constraints are ignored.</summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }
    }

    /// <summary>A set of constraints; applying it changes nothing.</summary>
    public class ConstraintSet : Java.Lang.Object
    {
        public void Clone(ConstraintLayout constraintLayout)
        {
        }

        public void ApplyTo(ConstraintLayout constraintLayout)
        {
        }
    }
}

namespace Android.Support.Constraint
{
    /// <summary>Marker: the app imports this namespace (the Java package name) without using a type of it.</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Android.Support.V7.Content
{
    /// <summary>Marker: the app imports this namespace without using a type of it.</summary>
    public static class NamespaceMarker
    {
    }
}
