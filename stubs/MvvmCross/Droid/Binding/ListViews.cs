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
using MvvmCross.Platform.WeakSubscription;

namespace MvvmCross.Binding.Droid.Views
{
    public static class MvxAttributeHelpers
    {
        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs) => attrs == null ? 0 : attrs.GetAttributeResourceValue(MvxBindingLayoutInflaterFactory.AppNamespace, "MvxItemTemplate", 0);
    }

    // An adapter's items source: setting another one, or a change of its items, calls the adapter back.
    internal sealed class MvxItemsSource
    {
        private readonly Action _changed;
        private IDisposable _subscription;

        public MvxItemsSource(Action changed) => _changed = changed;

        public IEnumerable Items { get; private set; }

        public int Count => MvxEnumerableExtensions.Count(Items);

        public object ElementAt(int position) => MvxEnumerableExtensions.ElementAt(Items, position);

        public void Set(IEnumerable value)
        {
            if (ReferenceEquals(Items, value))
            {
                return;
            }
            _subscription?.Dispose();
            Items = value;
            _subscription = value is INotifyCollectionChanged observed
                ? MvxWeakEventSubscription.WeakSubscribe(observed, OnCollectionChanged)
                : null;
            _changed();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => _changed();
    }

    public interface IMvxAdapter : IListAdapter
    {
        IEnumerable ItemsSource { get; set; }

        int ItemTemplateId { get; set; }

        object GetRawItem(int position);
    }

    // Rows are MvxListItemViews: the item template bound to the item; DataSetChanged follows the items source's changes.
    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        private readonly MvxItemsSource _itemsSource;
        private int _itemTemplateId;

        public MvxAdapter(Context context) : this(context, MvxAndroidBindingContextHelpers.Current()) { }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            _itemsSource = new MvxItemsSource(RaiseDataSetChanged);
            Context = context;
            // When no BindingInflate is under way, this stub builds its own binding context.
            // MvvmCross's MvxAdapter throws when it finds no binding context.
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(context)));
        }

        public event EventHandler DataSetChanged;

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId
        {
            get { return _itemTemplateId; }
            set
            {
                if (_itemTemplateId != value)
                {
                    _itemTemplateId = value;
                    RaiseDataSetChanged();
                }
            }
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource.Items; }
            set { SetItemsSource(value); }
        }

        protected virtual void SetItemsSource(IEnumerable value) => _itemsSource.Set(value);

        private void RaiseDataSetChanged()
        {
            NotifyDataSetChanged();
            DataSetChanged?.Invoke(this, EventArgs.Empty);
        }

        public override int Count => _itemsSource.Count;

        public virtual object GetRawItem(int position) => _itemsSource.ElementAt(position);

        public virtual int GetPosition(object value) => MvxEnumerableExtensions.GetPosition(_itemsSource.Items, value);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent) => GetBindableView(convertView, GetRawItem(position), ItemTemplateId);

        protected virtual View GetBindableView(View convertView, object dataContext, int templateId)
        {
            if (convertView is MvxListItemView itemView && itemView.TemplateId == templateId)
            {
                itemView.DataContext = dataContext;
                return itemView;
            }
            return new MvxListItemView(Context, BindingContext.LayoutInflaterHolder, dataContext, templateId);
        }
    }

    public abstract class MvxBaseListItemView : FrameLayout, IMvxBindingContextOwner
    {
        protected MvxBaseListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext) : base(context)
            => AndroidBindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);

        public IMvxBindingContext BindingContext
        {
            get { return AndroidBindingContext; }
            set { throw new NotSupportedException("The binding context of a list item is fixed"); }
        }

        protected IMvxAndroidBindingContext AndroidBindingContext { get; }

        public object DataContext
        {
            get { return AndroidBindingContext.DataContext; }
            set { AndroidBindingContext.DataContext = value; }
        }
    }

    public class MvxListItemView : MvxBaseListItemView
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, int templateId)
            : base(context, layoutInflaterHolder, dataContext)
        {
            TemplateId = templateId;
            if (templateId != 0)
            {
                AndroidBindingContext.BindingInflate(templateId, this);
            }
        }

        public int TemplateId { get; }
    }

    public class MvxListView : ListView
    {
        private ICommand _itemClick;

        public MvxListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = new MvxAdapter(context) { ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs) };
            base.ItemClick += (sender, e) =>
            {
                var item = Adapter?.GetRawItem(e.Position);
                if (item != null && _itemClick != null && _itemClick.CanExecute(item))
                {
                    _itemClick.Execute(item);
                }
            };
        }

        // Setting another adapter carries over the items and template it lacks.
        public new IMvxAdapter Adapter
        {
            get { return base.Adapter as IMvxAdapter; }
            set
            {
                var existing = Adapter;
                if (existing != null && value != null && existing != value)
                {
                    value.ItemsSource = value.ItemsSource ?? existing.ItemsSource;
                    value.ItemTemplateId = value.ItemTemplateId == 0 ? existing.ItemTemplateId : value.ItemTemplateId;
                }
                base.Adapter = value;
            }
        }

        public IEnumerable ItemsSource
        {
            get { return Adapter?.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        public new ICommand ItemClick
        {
            get { return _itemClick; }
            set { _itemClick = value; }
        }
    }

    // One child per item of ItemsSource, rebuilt when the items change.
    public class MvxLinearLayout : LinearLayout
    {
        public MvxLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = new MvxAdapter(context) { ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs) };
            Adapter.DataSetChanged += (sender, e) => Rebuild();
        }

        public MvxAdapter Adapter { get; }

        public IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set { Adapter.ItemsSource = value; }
        }

        /// <summary>
        /// Here every change clears and refills all children. For add, remove and replace changes,
        /// MvvmCross touches only the children the change affects.
        /// </summary>
        private void Rebuild()
        {
            RemoveAllViews();
            for (var i = 0; Adapter.ItemsSource != null && i < Adapter.Count; i++)
            {
                AddView(Adapter.GetView(i, null, this));
            }
        }
    }
}
