// Stand-in for Mono.Android's adapters and adapter views (BaseAdapter, ArrayAdapter, AdapterView, ListView): every item's view is created and kept as a child.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;
namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }
    public interface IListAdapter : IAdapter
    {
    }
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers) { _observers.Add(observer); }
        }
        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers) { _observers.Remove(observer); }
        }
        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in Observers()) { observer.OnChanged(); }
        }
        private DataSetObserver[] Observers()
        {
            lock (_observers) { return _observers.ToArray(); }
        }
    }
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        private readonly List<T> _items;
        private readonly int _resource;
        private readonly int _textViewId;
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : this(context, textViewResourceId, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            Context = context;
            _resource = resource;
            _textViewId = textViewResourceId;
            _items = objects == null ? new List<T>() : objects.ToList();
        }
        public Context Context { get; }
        public override int Count => _items.Count;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? CreateItemView(parent);
            TextView text = _textViewId != 0 ? view.FindViewById<TextView>(_textViewId) : view as TextView;
            if (text == null) { throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView"); }
            var item = _items[position];
            text.Text = item is Java.Lang.ICharSequence cs ? cs.ToString() : item?.ToString();
            return view;
        }
        private View CreateItemView(ViewGroup parent)
        {
            // Framework layouts are built in code as a bare TextView, or a CheckedTextView for the
            // three choice layouts, with id Text1. Android inflates the real layout, including its
            // padding and styling. Any other resource id is inflated.
            if (_resource == 0 || Android.Resource.GetFrameworkName(_resource) != null)
            {
                var checkable = _resource == Android.Resource.Layout.SimpleListItemSingleChoice || _resource == Android.Resource.Layout.SelectDialogSingleChoice || _resource == Android.Resource.Layout.SimpleListItemChecked;
                TextView view = checkable ? new CheckedTextView(Context) : new TextView(Context);
                view.Id = Android.Resource.Id.Text1;
                return view;
            }
            return LayoutInflater.From(Context).Inflate(_resource, parent, false);
        }
    }
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        public const long InvalidRowId = long.MinValue;
        private EventHandler<ItemClickEventArgs> _itemClick;
        private EventHandler<ItemLongClickEventArgs> _itemLongClick;
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected abstract IAdapter RawAdapter { get; set; }
        public int Count => RawAdapter?.Count ?? 0;
        public View EmptyView { get; set; }
        /// <summary>
        /// Every item counts as visible here, so these span the whole adapter; Android reports only
        /// the rows currently on screen.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => Count - 1;
        public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;
        public event EventHandler<ItemClickEventArgs> ItemClick
        {
            add => _itemClick += value;
            remove => _itemClick -= value;
        }
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick
        {
            add => _itemLongClick += value;
            remove => _itemLongClick -= value;
        }
        public long GetItemIdAtPosition(int position) => position >= 0 && position < Count ? RawAdapter.GetItemId(position) : InvalidRowId;
        public int GetPositionForView(View view)
        {
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.Parent == this) { return ItemViewPosition(v); }
            }
            return InvalidPosition;
        }
        internal virtual int ItemViewPosition(View child) => IndexOfChild(child);
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (_itemClick != null)
            {
                _itemClick(this, new ItemClickEventArgs(this, view, position, id));
                return true;
            }
            return false;
        }
        public virtual bool PerformItemLongClick(View view, int position, long id)
        {
            if (_itemLongClick != null)
            {
                var args = new ItemLongClickEventArgs(true, this, view, position, id);
                _itemLongClick(this, args);
                return args.Handled;
            }
            return false;
        }
        public override void AddView(View child) => throw new Java.Lang.UnsupportedOperationException("addView(View) is not supported in AdapterView");
        public override void AddView(View child, int index) => throw new Java.Lang.UnsupportedOperationException("addView(View, int) is not supported in AdapterView");
        public override void RemoveView(View child) => throw new Java.Lang.UnsupportedOperationException("removeView(View) is not supported in AdapterView");
        public override void RemoveAllViews() => throw new Java.Lang.UnsupportedOperationException("removeAllViews() is not supported in AdapterView");
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }
    public abstract class AdapterView<T> : AdapterView
        where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract T Adapter { get; set; }
        protected override IAdapter RawAdapter
        {
            get { return Adapter; }
            set { Adapter = (T)value; }
        }
    }
    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        private IListAdapter _adapter;
        private readonly AdapterObserver _observer;
        private readonly Dictionary<int, bool> _checked = new Dictionary<int, bool>();
        private readonly List<View> _headers = new List<View>();
        private readonly List<View> _footers = new List<View>();
        protected AbsListView(Context context)
            : base(context)
        {
            _observer = new AdapterObserver(this);
        }
        protected AbsListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _observer = new AdapterObserver(this);
            if (attrs != null)
            {
                var choice = AttrString(attrs, "choiceMode");
                ChoiceMode = choice == "singleChoice" ? ChoiceMode.Single : choice == "multipleChoice" ? ChoiceMode.Multiple : ChoiceMode.None;
            }
        }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _observer = new AdapterObserver(this);
        }
        public override IListAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                _checked.Clear();
                RebuildItems();
            }
        }
        public ChoiceMode ChoiceMode { get; set; }
        public bool IsItemChecked(int position) => _checked.TryGetValue(position, out var value) && value;
        /// <summary>
        /// Recorded even when ChoiceMode is None, whereas Android ignores this call in that mode.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value) { _checked.Clear(); }
            _checked[position] = value;
            ApplyChecked();
        }
        /// <summary>
        /// Only records the position; Android also scrolls the list to show it.
        /// </summary>
        public void SetSelection(int position) => SelectedItemPosition = position;
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Single) { SetItemChecked(position, true); }
            else if (ChoiceMode == ChoiceMode.Multiple) { SetItemChecked(position, !IsItemChecked(position)); }
            return base.PerformItemClick(view, position, id);
        }
        public View GetItemView(int position)
        {
            var index = position + _headers.Count;
            return index >= 0 && index < ChildCount - _footers.Count ? GetChildAt(index) : null;
        }
        internal override int ItemViewPosition(View child)
        {
            var index = IndexOfChild(child);
            return index < 0 ? InvalidPosition : index - _headers.Count;
        }
        public override void RequestLayout() => base.RequestLayout();
        /// <summary>
        /// Each rebuild asks the adapter for every position with a null convertView, so no view is
        /// ever recycled, unlike Android, which passes scrapped views back for reuse.
        /// </summary>
        internal void RebuildItems()
        {
            for (var i = ChildCount - 1; i >= 0; i--) { base.RemoveViewAt(i); }
            foreach (var header in _headers)
            {
                Detach(header);
                base.AddView(header, -1, header.LayoutParametersOrNull ?? GenerateDefaultLayoutParams());
            }
            var adapter = _adapter;
            var count = adapter?.Count ?? 0;
            for (var position = 0; position < count; position++)
            {
                var view = adapter.GetView(position, null, this);
                if (view == null) { continue; }
                Detach(view);
                base.AddView(view, -1, view.LayoutParametersOrNull ?? GenerateDefaultLayoutParams());
            }
            foreach (var footer in _footers)
            {
                Detach(footer);
                base.AddView(footer, -1, footer.LayoutParametersOrNull ?? GenerateDefaultLayoutParams());
            }
            // Only the empty view is toggled; Android also hides the list itself while the adapter
            // is empty and shows it again afterwards.
            if (EmptyView != null) { EmptyView.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone; }
            ApplyChecked();
        }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        private static void Detach(View view)
        {
            if (view.Parent is ViewGroup parent)
            {
                if (parent is AbsListView list) { list.RemoveChildInternal(view); }
                else { parent.RemoveView(view); }
            }
        }
        private void RemoveChildInternal(View view)
        {
            var index = IndexOfChild(view);
            if (index >= 0) { base.RemoveViewAt(index); }
        }
        private void ApplyChecked()
        {
            for (var position = 0; position < (_adapter?.Count ?? 0); position++)
            {
                if (GetItemView(position) is ICheckable checkable) { checkable.Checked = IsItemChecked(position); }
            }
        }
        private sealed class AdapterObserver : DataSetObserver
        {
            private readonly AbsListView _list;
            public AdapterObserver(AbsListView list) => _list = list;
            public override void OnChanged() => _list.RebuildItems();
            public override void OnInvalidated() => _list.RebuildItems();
        }
    }
    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
