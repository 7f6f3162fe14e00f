// Stand-in for MvvmCross 5's MvvmCross.Droid.Support.V7.RecyclerView: MvxRecyclerView, MvxRecyclerAdapter and MvxRecyclerViewHolder.
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    using RecyclerView = Android.Support.V7.Widget.RecyclerView;

    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        ICommand ItemClick { get; set; }
    }

    // A row: its own binding context with the item as DataContext; a click on the row runs Click with the item.
    public class MvxRecyclerViewHolder : RecyclerView.ViewHolder, IMvxBindingContextOwner
    {
        private readonly IMvxAndroidBindingContext _bindingContext;

        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            _bindingContext = context;
            itemView.Click += OnItemViewClick;
        }

        public IMvxBindingContext BindingContext
        {
            get { return _bindingContext; }
            set { throw new NotSupportedException("The binding context of a view holder is fixed"); }
        }

        public object DataContext
        {
            get { return _bindingContext.DataContext; }
            set { _bindingContext.DataContext = value; }
        }

        public ICommand Click { get; set; }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            if (Click != null && Click.CanExecute(DataContext))
            {
                Click.Execute(DataContext);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ItemView != null)
                {
                    ItemView.Click -= OnItemViewClick;
                }
                _bindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }
    }

    public class MvxRecyclerAdapter : RecyclerView.Adapter, IMvxRecyclerAdapter
    {
        private readonly MvxItemsSource _itemsSource;
        private int _itemTemplateId;
        private ICommand _itemClick;

        public MvxRecyclerAdapter() : this(MvxAndroidBindingContextHelpers.Current()) { }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            _itemsSource = new MvxItemsSource(NotifyDataSetChanged);
            BindingContext = bindingContext;
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        // Changing the command or template rebinds the shown rows (they take the command in OnBindViewHolder).
        public ICommand ItemClick
        {
            get { return _itemClick; }
            set
            {
                _itemClick = value;
                RebindShownItems();
            }
        }

        public int ItemTemplateId
        {
            get { return _itemTemplateId; }
            set
            {
                if (_itemTemplateId != value)
                {
                    _itemTemplateId = value;
                    RebindShownItems();
                }
            }
        }

        private void RebindShownItems()
        {
            if (_itemsSource.Items != null)
            {
                NotifyDataSetChanged();
            }
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource.Items; }
            set { SetItemsSource(value); }
        }

        protected virtual void SetItemsSource(IEnumerable value) => _itemsSource.Set(value);

        public override int ItemCount => _itemsSource.Count;

        public virtual object GetItem(int position) => _itemsSource.ElementAt(position);

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflaterHolder = BindingContext?.LayoutInflaterHolder ?? new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(parent.Context));
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, inflaterHolder);
            return new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext);
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
            => bindingContext.BindingInflate(ItemTemplateId, parent, false);

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is MvxRecyclerViewHolder viewHolder)
            {
                viewHolder.DataContext = GetItem(position);
                viewHolder.Click = ItemClick;
            }
        }
    }

    public class MvxRecyclerView : RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Installs a LinearLayoutManager every time, which replaces any layout manager that
            // the base constructor built from a layoutManager attribute in the layout XML;
            // MvvmCross's MvxRecyclerView adds its default linear layout manager only when no
            // layout manager is set.
            SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(context));
            Adapter = new MvxRecyclerAdapter { ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs) };
        }

        // Setting another adapter carries over the bound items, and the template and click command it lacks.
        public new IMvxRecyclerAdapter Adapter
        {
            get { return GetAdapter() as IMvxRecyclerAdapter; }
            set
            {
                var existing = Adapter;
                if (existing != null && value != null && existing != value)
                {
                    value.ItemsSource = existing.ItemsSource ?? value.ItemsSource;
                    value.ItemTemplateId = value.ItemTemplateId == 0 ? existing.ItemTemplateId : value.ItemTemplateId;
                    value.ItemClick = value.ItemClick ?? existing.ItemClick;
                }
                SetAdapter((RecyclerView.Adapter)value);
            }
        }

        public IEnumerable ItemsSource
        {
            get { return Adapter?.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public ICommand ItemClick
        {
            get { return Adapter?.ItemClick; }
            set { Adapter.ItemClick = value; }
        }
    }
}
