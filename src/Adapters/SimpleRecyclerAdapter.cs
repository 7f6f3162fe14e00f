/*
 * Generic RecyclerView adapter whose view type for each position is a layout resource id, supplied
 * by an ILayoutMapper and inflated directly with binding. Inflation, binding and row taps are
 * exposed as events, so callers can adjust views or respond to taps without subclassing.
 */
using System;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;


namespace AppCoreUI.Droid.Adapters
{
	public class SimpleRecyclerAdapter : MvxRecyclerAdapter
	{
		/// <summary>
		/// Holder that reports each row tap through the adapter's OnViewClicked event.
		/// </summary>
		private class ViewHolder : MvxRecyclerViewHolder
		{
			readonly SimpleRecyclerAdapter _adapter;

			public ViewHolder(View view, IMvxAndroidBindingContext bindingContext, SimpleRecyclerAdapter adapter) 
				: base(view, bindingContext)
			{
				_adapter = adapter;
				view.Click += ViewClicked;
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					if (ItemView != null)
					{
						ItemView.Click -= ViewClicked;
					}
				}

				base.Dispose(disposing);
			}

			private void ViewClicked(object sender, EventArgs args)
			{
				// AdapterPosition is read at tap time, so it reflects the row's current place in
				// the adapter.
				_adapter.OnViewClicked?.Invoke(_adapter, new RecyclerViewEventArgs(base.AdapterPosition,
					base.DataContext, base.ItemView));
			}
		}

		public class ViewInflatedEventArgs : EventArgs
		{
			public View View { get; }
			public int LayoutId { get; }
			public ViewInflatedEventArgs(View view, int layoutId) { View = view; LayoutId = layoutId; }
		}

		public class RecyclerViewEventArgs : EventArgs
		{
			public int Position { get; }
			public object Data { get; }
			public View View { get; }
			public RecyclerViewEventArgs(int position, object data, View view)
			{
				Position = position;
				Data = data;
				View = view;
			}
		}

		#region Event Handling
		public event EventHandler<ViewInflatedEventArgs> OnViewInflated;
		public event EventHandler<RecyclerViewEventArgs> OnViewDataBound;
		public event EventHandler<RecyclerViewEventArgs> OnViewClicked; 
		#endregion

		ILayoutMapper _layoutMapper;

		public SimpleRecyclerAdapter(IMvxAndroidBindingContext bindingContext, ILayoutMapper layoutMapper)
			: base(bindingContext)
		{
			_layoutMapper = layoutMapper;
		}

		public override int GetItemViewType(int position)
		{
			// The mapper's result serves as both view type and layout id, so it must be a valid
			// layout resource for every position.
			return _layoutMapper.LayoutForPosition(position);
		}

		protected Color? BackgroundColor { get; }

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
			return new ViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, this);
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			base.OnBindViewHolder(holder, position);

			var viewHolder = (holder as MvxRecyclerViewHolder);

			// Raised after base binding, so DataContext already holds this position's item.
			OnViewDataBound?.Invoke(this, new RecyclerViewEventArgs(position, viewHolder.DataContext, viewHolder.ItemView));
		}

		protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
		{
			// viewType is the layout id from GetItemViewType, and OnViewInflated receives it as
			// LayoutId.
			var view = bindingContext.BindingInflate(viewType, parent, false);
			OnViewInflated?.Invoke(this, new ViewInflatedEventArgs(view, viewType));
			return view;
		}
	}
}
