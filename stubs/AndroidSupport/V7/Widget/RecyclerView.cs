// Stand-in for the support library's android.support.v7.widget.RecyclerView (adapter, view holders, layout managers, decorations, animators): every item is created and bound, none recycled.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>
    /// The adapter creates and binds a holder for every item; item views are the children in item order; any notification rebuilds them all (posted).
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private ItemAnimator _itemAnimator;
        private bool _rebuilding, _rebuildPosted;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool HasFixedSize { get; set; }
        public Adapter GetAdapter() => _adapter;
        public LayoutManager GetLayoutManager() => _layoutManager;
        /// <summary>
        /// The layout manager is only stored and places nothing, and items are built even without
        /// one, where the support library lays out no items until one is set.
        /// </summary>
        public virtual void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;
        public void SetItemAnimator(ItemAnimator animator) => _itemAnimator = animator;
        /// <summary>
        /// Decorations are kept but never asked to draw here, unlike the support library, which
        /// calls them on each draw.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        public void RemoveItemDecoration(ItemDecoration decor) => _decorations.Remove(decor);
        /// <summary>
        /// Does nothing here; the support library redraws and relays out the decorations.
        /// </summary>
        public void InvalidateItemDecorations() { }
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;
        public int GetChildAdapterPosition(View child) => _holders.FindIndex(h => h.ItemView == child);

        public virtual void SetAdapter(Adapter adapter)
        {
            _adapter?.Owners.Remove(this);
            _adapter = adapter;
            _adapter?.Owners.Add(this);
            Rebuild();
        }

        // Items are (re)built on the next pass of the main queue, as a real RecyclerView lays out on the next frame.
        internal void Rebuild()
        {
            if (_rebuilding || _rebuildPosted)
            {
                return;
            }
            _rebuildPosted = true;
            Post(BuildItems);
        }

        private void BuildItems()
        {
            _rebuildPosted = false;
            _rebuilding = true;
            try
            {
                _holders.ForEach(h => h.Position = NoPosition);
                _holders.Clear();
                RemoveAllViews();
                for (int i = 0; i < (_adapter?.ItemCount ?? 0); i++)
                {
                    // A new holder is created for every item on every rebuild; the support library
                    // reuses holders from its recycled pool.
                    var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                    holder.Position = i;
                    _holders.Add(holder);
                    (holder.ItemView.Parent as ViewGroup)?.RemoveView(holder.ItemView);
                    holder.ItemView.LayoutParameters = holder.ItemView.LayoutParameters ?? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    AddView(holder.ItemView);
                    _adapter.OnBindViewHolder(holder, i);
                }
            }
            finally
            {
                _rebuilding = false;
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView));
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; set; }
            internal int Position { get; set; } = NoPosition;
            public int AdapterPosition => Position;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Owners = new List<RecyclerView>();

            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            /// <summary>
            /// Rebuilds every item here, unlike the support library, which rebinds only the changed
            /// position.
            /// </summary>
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();
            public void NotifyDataSetChanged() => Owners.ToList().ForEach(owner => owner.Rebuild());
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        public class State : Java.Lang.Object
        {
        }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) => SpanCount = spanCount;
        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SpanCount { get; }
        public SpanSizeLookup Lookup { get; private set; }
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => Lookup = spanSizeLookup;

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }

    public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    public class DefaultItemAnimator : SimpleItemAnimator
    {
    }
}
