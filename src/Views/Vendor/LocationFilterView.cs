/*
 * Shows location filter options in a recycler view, followed by an empty footer row, with a reset
 * item in the options menu. The fragment is its own layout mapper: the last adapter position uses
 * the footer layout and every other position uses the filter item layout. Clicking a row toggles
 * it through the view model only when its data is a filter option. The reset menu item runs the
 * reset command.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using AppCore.ViewModels.Vendor;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace AppCoreUI.Droid.Views.Vendor
{
	public class LocationFilterView : FragmentBase, ILayoutMapper
	{
		private MvxRecyclerView _recyclerView;
		private SimpleRecyclerAdapter _adapter;
		private readonly int _footerLayoutId = Resource.Layout.EmptyFooter;

		public LocationFilterView()
		{
			// Needed so the menu creation and selection callbacks below are invoked for this
			// fragment.
			HasOptionsMenu = true;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Created in OnCreate so the same adapter instance survives view recreation. Its click
			// handler is added and removed with each view.
			_adapter = new SimpleRecyclerAdapter((IMvxAndroidBindingContext) BindingContext, this);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			_recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.FilterList);
			_recyclerView.SetItemAnimator(new DefaultItemAnimator {SupportsChangeAnimations = true});
			_recyclerView.Adapter = _adapter;
			if (_recyclerView.GetLayoutManager() == null)
			{
				_recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
			}

			_adapter.OnViewClicked += OnAdapterViewClicked;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			_adapter.OnViewClicked -= OnAdapterViewClicked;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);

			inflater.Inflate(Resource.Menu.Vendor_LocationFilter, menu);
			menu.FindItem(Resource.Id.ResetFilter).SetTitle(ViewModel.Language.GetText("LocationFilter_Reset"));
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId != Resource.Id.ResetFilter)
			{
				return base.OnOptionsItemSelected(item);
			}

			ViewModel.ResetFilterCommand.Execute(null);
			return true;
		}

		public int LayoutForPosition(int position)
		{
			// With three options plus the footer, ItemCount is 4. Position 3 then gets the footer
			// layout, and positions 0 to 2 get the item layout.
			return position == _adapter.ItemCount - 1
				? _footerLayoutId
				: Resource.Layout.Vendor_LocationFilterItem;
		}

		protected override void OnLoadingComplete()
		{
			base.OnLoadingComplete();
			
			Title = GetLanguage("LocationFilter_Title");

			// Replaces any layout manager set in OnViewCreated before the items are assigned.
			_recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
			SetFilterOptions();
		}

		private void SetFilterOptions()
		{
			var itemsSource = new List<object>();
			itemsSource.AddRange(ViewModel.FilterOptions);
			// The footer layout id itself is appended as the last item, which is the position
			// LayoutForPosition treats as the footer.
			itemsSource.Add(_footerLayoutId);
			_recyclerView.ItemsSource = itemsSource;
		}

		private void OnAdapterViewClicked(object sender, SimpleRecyclerAdapter.RecyclerViewEventArgs e)
		{
			if (e.Data is FilterOption)
			{
				ViewModel.ToggleOptionCommand.Execute(e.Data);
			}
		}

		protected override int LayoutId => Resource.Layout.Vendor_LocationFilter;

		private LocationFilterViewModel ViewModel => base.ViewModel as LocationFilterViewModel;
	}
}
