// Stand-in for MvvmCross 5's list views (MvvmCross.Binding.Droid.Views): MvxAdapter, MvxListView, MvxListItemView and MvxLinearLayout.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Binders;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Binding.Droid.Views
{
    public static class MvxAttributeHelpers
    {
        public static int ReadTemplateId(Context context, IAttributeSet attrs, string attributeName = "MvxItemTemplate")
        {
            return attrs == null ? 0 : attrs.GetAttributeResourceValue(MvxBindingLayoutInflaterFactory.AppNamespace, attributeName, 0);
        }

        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs)
        {
            return ReadTemplateId(context, attrs);
        }

        public static int ReadDropDownListItemTemplateId(Context context, IAttributeSet attrs)
        {
            return ReadTemplateId(context, attrs, "MvxDropDownItemTemplate");
        }
    }

    /// <summary>
    /// Wraps an item as a Java object for the adapter's GetItem.
    /// </summary>
    public class MvxJavaContainer : Java.Lang.Object
    {
        public MvxJavaContainer(object value)
        {
            Object = value;
        }

        public object Object { get; }
    }

    public interface IMvxAdapter : IListAdapter
    {
        IEnumerable ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        int DropDownItemTemplateId { get; set; }

        object GetRawItem(int position);

        int GetPosition(object value);
    }

    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        private IEnumerable _itemsSource;
        private INotifyCollectionChanged _observed;
        private int _itemTemplateId;

        public MvxAdapter(Context context)
            : this(context, MvxAndroidBindingContextHelpers.Current())
        {
        }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(context)));
        }

        public event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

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
                if (_itemsSource != null)
                {
                    RaiseDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        public int DropDownItemTemplateId { get; set; }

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

            RaiseDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseDataSetChanged(e);
        }

        private void RaiseDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
            DataSetChanged?.Invoke(this, e);
        }

        public override int Count => MvxEnumerableExtensions.Count(_itemsSource);

        public virtual object GetRawItem(int position)
        {
            return MvxEnumerableExtensions.ElementAt(_itemsSource, position);
        }

        public virtual int GetPosition(object value)
        {
            return MvxEnumerableExtensions.GetPosition(_itemsSource, value);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return new MvxJavaContainer(GetRawItem(position));
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent, ItemTemplateId);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);
        }

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            return GetBindableView(convertView, GetRawItem(position), templateId);
        }

        protected virtual View GetBindableView(View convertView, object dataContext, int templateId)
        {
            if (convertView is MvxListItemView itemView && itemView.TemplateId == templateId)
            {
                itemView.DataContext = dataContext;
                return itemView;
            }

            return CreateBindableView(dataContext, templateId);
        }

        protected virtual View CreateBindableView(object dataContext, int templateId)
        {
            return new MvxListItemView(Context, BindingContext.LayoutInflaterHolder, dataContext, templateId);
        }
    }

    public class MvxAdapterWithChangedEvent : MvxAdapter
    {
        public MvxAdapterWithChangedEvent(Context context)
            : base(context)
        {
        }

        public MvxAdapterWithChangedEvent(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }
    }

    /// <summary>
    /// A row: the item template inflated into this frame, bound to the item as DataContext; its Click is the row's click.
    /// </summary>
    public abstract class MvxBaseListItemView : FrameLayout, IMvxBindingContextOwner
    {
        private readonly IMvxAndroidBindingContext _bindingContext;

        protected MvxBaseListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext)
            : base(context)
        {
            _bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
        }

        public IMvxBindingContext BindingContext
        {
            get => _bindingContext;
            set => throw new NotSupportedException("The binding context of a list item is fixed");
        }

        protected IMvxAndroidBindingContext AndroidBindingContext => _bindingContext;

        public object DataContext
        {
            get => _bindingContext.DataContext;
            set => _bindingContext.DataContext = value;
        }

        public View Content { get; protected set; }
    }

    public class MvxListItemView : MvxBaseListItemView
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, int templateId)
            : base(context, layoutInflaterHolder, dataContext)
        {
            TemplateId = templateId;
            if (templateId != 0)
            {
                Content = AndroidBindingContext.BindingInflate(templateId, this);
            }
        }

        public int TemplateId { get; }
    }

    public class MvxListView : ListView
    {
        private ICommand _itemClick;
        private ICommand _itemLongClick;
        private bool _itemClickHooked;
        private bool _itemLongClickHooked;

        public MvxListView(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapter(context))
        {
        }

        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter)
            : base(context, attrs)
        {
            var templateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                adapter.ItemTemplateId = templateId;
                adapter.DropDownItemTemplateId = MvxAttributeHelpers.ReadDropDownListItemTemplateId(context, attrs);
            }

            Adapter = adapter;
        }

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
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
                }

                base.Adapter = value;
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

        public new ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                _itemClick = value;
                if (value != null && !_itemClickHooked)
                {
                    _itemClickHooked = true;
                    base.ItemClick += (sender, e) => ExecuteCommandOnItem(_itemClick, e.Position);
                }
            }
        }

        public new ICommand ItemLongClick
        {
            get => _itemLongClick;
            set
            {
                _itemLongClick = value;
                if (value != null && !_itemLongClickHooked)
                {
                    _itemLongClickHooked = true;
                    base.ItemLongClick += (sender, e) => ExecuteCommandOnItem(_itemLongClick, e.Position);
                }
            }
        }

        protected virtual void ExecuteCommandOnItem(ICommand command, int position)
        {
            if (command == null || Adapter == null)
            {
                return;
            }

            var item = Adapter.GetRawItem(position);
            if (item != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }
    }

    /// <summary>
    /// A LinearLayout with one child per item of ItemsSource, rebuilt when the collection changes.
    /// </summary>
    public class MvxLinearLayout : LinearLayout
    {
        private MvxAdapterWithChangedEvent _adapter;

        public MvxLinearLayout(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxAdapterWithChangedEvent(context))
        {
        }

        public MvxLinearLayout(Context context, IAttributeSet attrs, MvxAdapterWithChangedEvent adapter)
            : base(context, attrs)
        {
            if (adapter != null)
            {
                adapter.ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            }

            Adapter = adapter;
        }

        public MvxAdapterWithChangedEvent Adapter
        {
            get => _adapter;
            protected set
            {
                var existing = _adapter;
                if (existing == value)
                {
                    return;
                }

                if (existing != null)
                {
                    existing.DataSetChanged -= OnAdapterDataSetChanged;
                    if (value != null)
                    {
                        value.ItemsSource = existing.ItemsSource;
                        value.ItemTemplateId = existing.ItemTemplateId;
                    }
                }

                _adapter = value;
                if (_adapter != null)
                {
                    _adapter.DataSetChanged += OnAdapterDataSetChanged;
                }

                Rebuild();
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter.ItemTemplateId;
            set => Adapter.ItemTemplateId = value;
        }

        private void OnAdapterDataSetChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            RemoveAllViews();
            if (_adapter == null || _adapter.ItemsSource == null)
            {
                return;
            }

            var count = _adapter.Count;
            for (var i = 0; i < count; i++)
            {
                AddView(_adapter.GetView(i, null, this));
            }
        }
    }
}
