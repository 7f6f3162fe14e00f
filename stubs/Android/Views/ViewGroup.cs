// Stand-in for Mono.Android's android.view.ViewGroup: children, layout params from attributes, attach/detach to the window.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();
        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
            {
                var descendant = AttrString(attrs, "descendantFocusability");
                if (descendant != null)
                {
                    DescendantFocusability = descendant == "blocksDescendants" ? DescendantFocusability.BlockDescendants : descendant == "afterDescendants" ? DescendantFocusability.AfterDescendants : DescendantFocusability.BeforeDescendants;
                }
            }
        }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public IReadOnlyList<View> Children => _children;
        public int ChildCount => _children.Count;
        public LayoutTransition LayoutTransition { get; set; }
        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);
        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            if (child == null) { throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup"); }
            var lp = child.LayoutParametersOrNull ?? GenerateDefaultLayoutParams();
            AddView(child, index, lp);
        }
        public virtual void AddView(View child, int width, int height)
        {
            var lp = GenerateDefaultLayoutParams();
            lp.Width = width;
            lp.Height = height;
            AddView(child, -1, lp);
        }
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null) { throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup"); }
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            if (@params != null && !CheckLayoutParams(@params)) { @params = GenerateLayoutParams(@params); }
            // A null params leaves the child's existing layout params in place here, whereas
            // Android passes null on to setLayoutParams, which throws.
            if (@params != null) { child.LayoutParametersInternal = @params; }
            // An index past the end appends here, whereas Android throws IndexOutOfBoundsException
            // for it.
            if (index < 0 || index > _children.Count) { index = _children.Count; }
            _children.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
            if (AttachInfoInternal != null) { child.DispatchAttachedToWindow(AttachInfoInternal); }
            RequestLayout();
        }
        public virtual void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0) { RemoveViewAt(index); }
        }
        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            if (child.FindFocus() != null) { child.FindFocus().ClearFocus(); }
            _children.RemoveAt(index);
            child.DispatchDetachedFromWindow();
            child.Parent = null;
            OnViewRemoved(child);
            RequestLayout();
        }
        public virtual void RemoveAllViews()
        {
            for (var i = _children.Count - 1; i >= 0; i--) { RemoveViewAt(i); }
        }
        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }
        public virtual bool ShouldDelayChildPressedState() => true;
        /// <summary>
        /// Gives MarginLayoutParams rather than the plain LayoutParams that Android's ViewGroup
        /// returns.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;
        internal override View FindViewTraversal(int id)
        {
            if (Id == id) { return this; }
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) { return found; }
            }
            return null;
        }
        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            var self = base.FindViewWithTagTraversal(tag);
            if (self != null) { return self; }
            foreach (var child in _children)
            {
                var found = child.FindViewWithTagTraversal(tag);
                if (found != null) { return found; }
            }
            return null;
        }
        /// <summary>
        /// Every ViewGroup here stacks its visible children top to bottom inside its padding,
        /// whereas Android leaves onLayout abstract for each subclass to position children.
        /// </summary>
        internal override int LayoutTree(int left, int top, int availableWidth, int availableHeight)
        {
            var lp = LayoutParametersOrNull;
            var width = Math.Max(1, lp != null && lp.Width > 0 ? lp.Width : availableWidth);
            var innerWidth = Math.Max(1, width - PaddingLeft - PaddingRight);
            var offset = PaddingTop;
            foreach (var child in _children)
            {
                if (child.Visibility == ViewStates.Gone) { continue; }
                var childAvailable = availableHeight > 0 ? Math.Max(View.DefaultItemHeight, availableHeight - offset) : View.DefaultItemHeight;
                var used = child.LayoutTree(PaddingLeft, offset, innerWidth, childAvailable);
                offset += used;
            }
            offset += PaddingBottom;
            int height;
            if (lp != null && lp.Height > 0) { height = lp.Height; }
            else if (lp == null || lp.Height == LayoutParams.MatchParent)
            {
                height = availableHeight > 0 ? availableHeight : Math.Max(offset, View.DefaultItemHeight);
            }
            else { height = Math.Max(Math.Max(offset, MinimumHeight), View.DefaultItemHeight); }
            Layout(left, top, left + width, top + height);
            return height;
        }
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }
            public LayoutParams(LayoutParams source)
            {
                // A null source gives WrapContent for both sides here, whereas Android throws
                // NullPointerException.
                Width = source?.Width ?? WrapContent;
                Height = source?.Height ?? WrapContent;
            }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = ReadSize(c, attrs, "layout_width");
                Height = ReadSize(c, attrs, "layout_height");
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public int Width { get; set; }
            public int Height { get; set; }
            internal static string Read(Context c, IAttributeSet attrs, string name)
            {
                var raw = attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, name);
                if (raw == null) { return null; }
                Resources.Theme theme = null;
                try
                {
                    theme = c?.Theme;
                }
                catch (Exception)
                {
                }
                return ResourceStore.ResolveValue(raw, theme);
            }
            internal static int? ReadDimension(Context c, IAttributeSet attrs, string name)
            {
                var value = Read(c, attrs, name);
                if (value != null && ResourceStore.TryParseDimension(value, (c?.Resources ?? Resources.System).DisplayMetrics, out var pixels))
                {
                    return (int)pixels;
                }
                return null;
            }
            private static int ReadSize(Context c, IAttributeSet attrs, string name)
            {
                var value = Read(c, attrs, name);
                // A missing layout_width or layout_height falls back to WrapContent here, whereas
                // Android throws UnsupportedOperationException.
                if (value == null || value == "wrap_content") { return WrapContent; }
                if (value == "match_parent" || value == "fill_parent") { return MatchParent; }
                return ReadDimension(c, attrs, name) ?? WrapContent;
            }
        }
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source)
                : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    LeftMargin = margins.LeftMargin;
                    TopMargin = margins.TopMargin;
                    RightMargin = margins.RightMargin;
                    BottomMargin = margins.BottomMargin;
                }
            }
            /// <summary>
            /// Margin attributes such as layout_margin are not read here, so all margins stay 0,
            /// unlike Android's MarginLayoutParams.
            /// </summary>
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            protected MarginLayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }
    public partial class View
    {
        internal ViewGroup.LayoutParams LayoutParametersInternal
        {
            set { SetLayoutParamsSilently(value); }
        }
    }
}
