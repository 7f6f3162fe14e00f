// Stand-in for the support library's android.support.v7.widget.RecyclerView (adapter, view holders, layout managers, decorations, animators): every item is created and bound, none recycled.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>
    /// A list whose adapter creates and binds a view holder for every item; the item views are the
    /// RecyclerView's children in item order. Any change notification rebuilds the items.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int ScrollStateIdle = 0;

        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private ItemAnimator _itemAnimator = new DefaultItemAnimator();
        private bool _rebuildPosted;

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<ScrollEventArgs> ScrollChange;

        public bool HasFixedSize { get; set; }

        public bool NestedScrollingEnabled { get; set; } = true;

        public int ItemDecorationCount => _decorations.Count;

        public int ScrollState => ScrollStateIdle;

        public Adapter GetAdapter()
        {
            return _adapter;
        }

        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.Detach(this);
                _adapter.OnDetachedFromRecyclerView(this);
            }
            _adapter = adapter;
            if (_adapter != null)
            {
                _adapter.Attach(this);
                _adapter.OnAttachedToRecyclerView(this);
            }
            Rebuild();
        }

        public void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews)
        {
            SetAdapter(adapter);
        }

        public LayoutManager GetLayoutManager()
        {
            return _layoutManager;
        }

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
        }

        public ItemAnimator GetItemAnimator()
        {
            return _itemAnimator;
        }

        public void SetItemAnimator(ItemAnimator animator)
        {
            _itemAnimator = animator;
        }

        public void AddItemDecoration(ItemDecoration decor)
        {
            _decorations.Add(decor);
        }

        public void AddItemDecoration(ItemDecoration decor, int index)
        {
            _decorations.Insert(index < 0 ? _decorations.Count : index, decor);
        }

        public void RemoveItemDecoration(ItemDecoration decor)
        {
            _decorations.Remove(decor);
        }

        public ItemDecoration GetItemDecorationAt(int index)
        {
            return _decorations[index];
        }

        public void InvalidateItemDecorations()
        {
        }

        public void AddOnScrollListener(OnScrollListener listener)
        {
            _scrollListeners.Add(listener);
        }

        public void RemoveOnScrollListener(OnScrollListener listener)
        {
            _scrollListeners.Remove(listener);
        }

        public void ClearOnScrollListeners()
        {
            _scrollListeners.Clear();
        }

        public void ScrollToPosition(int position)
        {
        }

        public void SmoothScrollToPosition(int position)
        {
        }

        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            return position >= 0 && position < _holders.Count ? _holders[position] : null;
        }

        public ViewHolder FindViewHolderForLayoutPosition(int position)
        {
            return FindViewHolderForAdapterPosition(position);
        }

        public ViewHolder FindViewHolderForItemId(long id)
        {
            return _holders.Find(h => h.ItemId == id);
        }

        public ViewHolder GetChildViewHolder(View child)
        {
            return _holders.Find(h => h.ItemView == child);
        }

        public int GetChildAdapterPosition(View child)
        {
            return _holders.FindIndex(h => h.ItemView == child);
        }

        public int GetChildLayoutPosition(View child)
        {
            return GetChildAdapterPosition(child);
        }

        public View FindContainingItemView(View view)
        {
            while (view != null)
            {
                if (view.Parent == this)
                {
                    return view;
                }
                view = view.Parent as View;
            }
            return null;
        }

        internal void OnAdapterChanged()
        {
            if (_rebuildPosted)
            {
                return;
            }
            Rebuild();
        }

        /// <summary>Creates and binds a holder for every item, replacing the previous item views.</summary>
        private void Rebuild()
        {
            _rebuildPosted = true;
            try
            {
                foreach (var holder in _holders)
                {
                    _adapter?.OnViewDetachedFromWindow(holder);
                    _adapter?.OnViewRecycled(holder);
                    holder.Position = NoPosition;
                }
                _holders.Clear();
                RemoveAllViews();
                if (_adapter == null)
                {
                    return;
                }
                int count = _adapter.ItemCount;
                for (int i = 0; i < count; i++)
                {
                    int viewType = _adapter.GetItemViewType(i);
                    var holder = _adapter.OnCreateViewHolder(this, viewType);
                    if (holder == null || holder.ItemView == null)
                    {
                        throw new InvalidOperationException("OnCreateViewHolder returned no view holder / item view");
                    }
                    holder.ItemViewType = viewType;
                    holder.Position = i;
                    holder.ItemId = _adapter.HasStableIds ? _adapter.GetItemId(i) : NoId;
                    holder.OwnerRecyclerView = this;
                    _holders.Add(holder);
                    if (holder.ItemView.Parent is ViewGroup oldParent)
                    {
                        oldParent.RemoveView(holder.ItemView);
                    }
                    if (holder.ItemView.LayoutParameters == null)
                    {
                        holder.ItemView.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }
                    AddView(holder.ItemView);
                    _adapter.OnBindViewHolder(holder, i, new List<Java.Lang.Object>());
                    _adapter.OnViewAttachedToWindow(holder);
                }
            }
            finally
            {
                _rebuildPosted = false;
            }
        }

        /// <summary>Holds an item's view and its position.</summary>
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView));
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public View ItemView { get; set; }

            internal int Position { get; set; } = NoPosition;

            internal RecyclerView OwnerRecyclerView { get; set; }

            public int AdapterPosition => Position;

            public int LayoutPosition => Position;

            public int OldPosition => NoPosition;

            public long ItemId { get; internal set; } = NoId;

            public int ItemViewType { get; internal set; }

            public bool IsRecyclable { get; set; } = true;

            public void SetIsRecyclable(bool recyclable)
            {
                IsRecyclable = recyclable;
            }
        }

        /// <summary>Supplies the items; any notification makes the RecyclerView re-create all of them.</summary>
        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> _owners = new List<RecyclerView>();
            private readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public bool HasObservers => _owners.Count > 0 || _observers.Count > 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
            {
                OnBindViewHolder(holder, position);
            }

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public virtual long GetItemId(int position)
            {
                return NoId;
            }

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public void SetHasStableIds(bool hasStableIds)
            {
                HasStableIds = hasStableIds;
            }

            public void RegisterAdapterDataObserver(AdapterDataObserver observer)
            {
                _observers.Add(observer);
            }

            public void UnregisterAdapterDataObserver(AdapterDataObserver observer)
            {
                _observers.Remove(observer);
            }

            public void NotifyDataSetChanged()
            {
                Changed(o => o.OnChanged());
            }

            public void NotifyItemChanged(int position)
            {
                Changed(o => o.OnItemRangeChanged(position, 1));
            }

            public void NotifyItemChanged(int position, Java.Lang.Object payload)
            {
                Changed(o => o.OnItemRangeChanged(position, 1, payload));
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                Changed(o => o.OnItemRangeChanged(positionStart, itemCount));
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload)
            {
                Changed(o => o.OnItemRangeChanged(positionStart, itemCount, payload));
            }

            public void NotifyItemInserted(int position)
            {
                Changed(o => o.OnItemRangeInserted(position, 1));
            }

            public void NotifyItemRangeInserted(int positionStart, int itemCount)
            {
                Changed(o => o.OnItemRangeInserted(positionStart, itemCount));
            }

            public void NotifyItemRemoved(int position)
            {
                Changed(o => o.OnItemRangeRemoved(position, 1));
            }

            public void NotifyItemRangeRemoved(int positionStart, int itemCount)
            {
                Changed(o => o.OnItemRangeRemoved(positionStart, itemCount));
            }

            public void NotifyItemMoved(int fromPosition, int toPosition)
            {
                Changed(o => o.OnItemRangeMoved(fromPosition, toPosition, 1));
            }

            internal void Attach(RecyclerView owner)
            {
                _owners.Add(owner);
            }

            internal void Detach(RecyclerView owner)
            {
                _owners.Remove(owner);
            }

            private void Changed(Action<AdapterDataObserver> notify)
            {
                foreach (var owner in _owners.ToArray())
                {
                    owner.OnAdapterChanged();
                }
                foreach (var observer in _observers.ToArray())
                {
                    notify(observer);
                }
            }
        }

        /// <summary>Told about adapter changes.</summary>
        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) { OnItemRangeChanged(positionStart, itemCount); }
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) { }
        }

        /// <summary>Arranges the items; here it only keeps its settings.</summary>
        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager()
            {
            }

            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            internal RecyclerView RecyclerView { get; set; }

            public bool AutoMeasureEnabled { get; set; } = true;

            public int ChildCount => RecyclerView?.ChildCount ?? 0;

            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;

            public View GetChildAt(int index)
            {
                return RecyclerView?.GetChildAt(index);
            }

            public View FindViewByPosition(int position)
            {
                return RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;
            }

            public virtual void ScrollToPosition(int position)
            {
            }

            public virtual bool CanScrollVertically()
            {
                return false;
            }

            public virtual bool CanScrollHorizontally()
            {
                return false;
            }
        }

        /// <summary>Decorates items; kept, never drawn.</summary>
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }

            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }
        }

        /// <summary>Animates item changes; nothing runs here.</summary>
        public abstract class ItemAnimator : Java.Lang.Object
        {
            public long AddDuration { get; set; } = 120;
            public long ChangeDuration { get; set; } = 250;
            public long MoveDuration { get; set; } = 250;
            public long RemoveDuration { get; set; } = 120;
        }

        /// <summary>Scroll callbacks; no scrolling happens here.</summary>
        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }

            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }
        }

        /// <summary>Layout pass state passed to decorations.</summary>
        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        /// <summary>Layout parameters of an item view.</summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(Context context, IAttributeSet attrs)
                : base(context, attrs)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
            }

            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(int dx, int dy)
            {
                Dx = dx;
                Dy = dy;
            }

            public int Dx { get; }

            public int Dy { get; }
        }
    }

    /// <summary>Lists items in a row or column; keeps its orientation only.</summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
            : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public bool StackFromEnd { get; set; }

        public override bool CanScrollVertically()
        {
            return Orientation == Vertical;
        }

        public override bool CanScrollHorizontally()
        {
            return Orientation == Horizontal;
        }

        public int FindFirstVisibleItemPosition()
        {
            return ItemCount > 0 ? 0 : RecyclerView.NoPosition;
        }

        public int FindFirstCompletelyVisibleItemPosition()
        {
            return FindFirstVisibleItemPosition();
        }

        public int FindLastVisibleItemPosition()
        {
            return ItemCount - 1;
        }

        public int FindLastCompletelyVisibleItemPosition()
        {
            return ItemCount - 1;
        }

        public void ScrollToPositionWithOffset(int position, int offset)
        {
        }
    }

    /// <summary>Lists items in a grid; keeps its span count and span-size lookup.</summary>
    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount)
            : base(context)
        {
            SpanCount = spanCount;
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout)
            : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int SpanCount { get; set; }

        public SpanSizeLookup GetSpanSizeLookup()
        {
            return _spanSizeLookup;
        }

        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup)
        {
            _spanSizeLookup = spanSizeLookup ?? new DefaultSpanSizeLookup();
        }

        private SpanSizeLookup _spanSizeLookup = new DefaultSpanSizeLookup();

        /// <summary>How many spans an item takes.</summary>
        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            protected SpanSizeLookup()
            {
            }

            protected SpanSizeLookup(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public bool SpanIndexCacheEnabled { get; set; }

            public abstract int GetSpanSize(int position);

            public virtual int GetSpanIndex(int position, int spanCount)
            {
                return 0;
            }
        }

        public sealed class DefaultSpanSizeLookup : SpanSizeLookup
        {
            public override int GetSpanSize(int position)
            {
                return 1;
            }
        }
    }

    /// <summary>Base of the stock item animators; only keeps its settings.</summary>
    public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    /// <summary>The stock item animator; animates nothing here.</summary>
    public class DefaultItemAnimator : SimpleItemAnimator
    {
    }
}
