// Stand-in for MvvmCross 5's MvvmCross.Droid.Support.V7.RecyclerView: MvxRecyclerView, MvxRecyclerAdapter and MvxRecyclerViewHolder.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    using RecyclerView = Android.Support.V7.Widget.RecyclerView;

    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        ICommand ItemClick { get; set; }

        ICommand ItemLongClick { get; set; }

        object GetItem(int position);
    }

    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        object DataContext { get; set; }

        ICommand Click { get; set; }

        ICommand LongClick { get; set; }
    }

    public class MvxRecyclerViewHolder : RecyclerView.ViewHolder, IMvxRecyclerViewHolder
    {
        private readonly IMvxAndroidBindingContext _bindingContext;

        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView)
        {
            _bindingContext = context;
            itemView.Click += OnItemViewClick;
            itemView.LongClick += OnItemViewLongClick;
        }

        public IMvxBindingContext BindingContext
        {
            get => _bindingContext;
            set => throw new NotSupportedException("The binding context of a view holder is fixed");
        }

        public object DataContext
        {
            get => _bindingContext.DataContext;
            set => _bindingContext.DataContext = value;
        }

        public ICommand Click { get; set; }

        public ICommand LongClick { get; set; }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            Execute(Click);
        }

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e)
        {
            Execute(LongClick);
        }

        private void Execute(ICommand command)
        {
            if (command != null && command.CanExecute(DataContext))
            {
                command.Execute(DataContext);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ItemView != null)
                {
                    ItemView.Click -= OnItemViewClick;
                    ItemView.LongClick -= OnItemViewLongClick;
                }

                _bindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }
    }

    public class MvxRecyclerAdapter : RecyclerView.Adapter, IMvxRecyclerAdapter
    {
        private IEnumerable _itemsSource;
        private INotifyCollectionChanged _observed;
        private int _itemTemplateId;

        public MvxRecyclerAdapter()
            : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        private ICommand _itemClick;
        private ICommand _itemLongClick;

        /// <summary>
        /// Changing a command rebinds the shown rows, which take it in OnBindViewHolder.
        /// </summary>
        public ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                _itemClick = value;
                RebindShownItems();
            }
        }

        public ICommand ItemLongClick
        {
            get => _itemLongClick;
            set
            {
                _itemLongClick = value;
                RebindShownItems();
            }
        }

        private void RebindShownItems()
        {
            if (_itemsSource != null)
            {
                NotifyDataSetChanged();
            }
        }

        public int ItemTemplateId
        {
            get => _itemTemplateId;
            set
            {
                if (_itemTemplateId == value)
                {
                    return;
                }

                _itemTemplateId = value;
                RebindShownItems();
            }
        }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (ReferenceEquals(_itemsSource, value))
            {
                return;
            }

            if (_observed != null)
            {
                _observed.CollectionChanged -= OnItemsSourceCollectionChanged;
                _observed = null;
            }

            _itemsSource = value;
            _observed = value as INotifyCollectionChanged;
            if (_observed != null)
            {
                _observed.CollectionChanged += OnItemsSourceCollectionChanged;
            }

            NotifyDataSetChanged();
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public override int ItemCount => MvxEnumerableExtensions.Count(_itemsSource);

        public virtual object GetItem(int position)
        {
            return MvxEnumerableExtensions.ElementAt(_itemsSource, position);
        }

        public override int GetItemViewType(int position)
        {
            return 0;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflaterHolder = BindingContext?.LayoutInflaterHolder ?? new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(parent.Context));
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, inflaterHolder);
            return new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            return bindingContext.BindingInflate(ItemTemplateId, parent, false);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is IMvxRecyclerViewHolder viewHolder)
            {
                viewHolder.DataContext = GetItem(position);
                viewHolder.Click = ItemClick;
                viewHolder.LongClick = ItemLongClick;
            }
        }
    }

    public class MvxRecyclerView : RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0, new MvxRecyclerAdapter())
        {
        }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter)
            : base(context, attrs, defStyle)
        {
            if (GetLayoutManager() == null)
            {
                SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(context));
            }

            if (adapter != null)
            {
                adapter.ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
                Adapter = adapter;
            }
        }

        public new IMvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as IMvxRecyclerAdapter;
            set
            {
                var existing = Adapter;
                if (existing == value)
                {
                    return;
                }

                if (existing != null && value != null)
                {
                    if (value.ItemsSource == null)
                    {
                        value.ItemsSource = existing.ItemsSource;
                    }

                    if (value.ItemTemplateId == 0)
                    {
                        value.ItemTemplateId = existing.ItemTemplateId;
                    }

                    value.ItemClick = value.ItemClick ?? existing.ItemClick;
                    value.ItemLongClick = value.ItemLongClick ?? existing.ItemLongClick;
                }

                SetAdapter((RecyclerView.Adapter)value);
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter.ItemTemplateId;
            set => Adapter.ItemTemplateId = value;
        }

        public ICommand ItemClick
        {
            get => Adapter?.ItemClick;
            set => Adapter.ItemClick = value;
        }

        public ICommand ItemLongClick
        {
            get => Adapter?.ItemLongClick;
            set => Adapter.ItemLongClick = value;
        }
    }
}
