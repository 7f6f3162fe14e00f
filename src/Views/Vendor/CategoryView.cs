/*
 * Shows a category's products in a recycler list that always ends in one footer row.
 * SimpleRecyclerAdapter asks LayoutForPosition for each row's layout: the last position gets the
 * footer layout and every other position gets the product layout. The footer is the disclaimer
 * layout when the view model has any disclaimers, and the empty footer otherwise. Clicking a
 * Product row runs SelectProductCommand, and binding the disclaimer footer fills in the legend and
 * disclaimers. The list is filled once loading completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AppCore.ViewModels.Vendor;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.Droid.Decorators;
using AppCoreUI.Droid.Extensions;
using Android.Runtime;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Resource = AppCoreUI.DroidResources.Resource;
using OloApiClient.Entities;

namespace AppCoreUI.Droid.Views.Vendor
{
    public class CategoryView : FragmentBase, ILayoutMapper
    {
        MvxRecyclerView _categoryList;
        SimpleRecyclerAdapter _adapter;
        /// <summary>
        /// Switched to the disclaimer layout by SetupCategories and then compared against
        /// _disclaimerFooter when rows are bound.
        /// </summary>
        int _footerLayoutId = Resource.Layout.EmptyFooter;
        int _disclaimerFooter = Resource.Layout.Vendor_LegendAndDisclaimers;

		protected override int LayoutId => Resource.Layout.Vendor_Category;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            // Made once per fragment instance and reused by every view this fragment inflates;
            // passes this fragment as the layout mapper.
            _adapter = new SimpleRecyclerAdapter(BindingContext, this);
		}

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _categoryList = view.FindViewById<MvxRecyclerView>(Resource.Id.CategoryList);
            _categoryList.SetItemAnimator(new DefaultItemAnimator { SupportsChangeAnimations = true });
            _categoryList.AddItemDecoration(new Decorators.DividerItemDecoration(Activity));
            _categoryList.HasFixedSize = true;
            _categoryList.Adapter = _adapter;
            // A layout manager is added only when the layout did not already supply one.
            if (_categoryList.GetLayoutManager() == null)
            {
                _categoryList.SetLayoutManager(new LinearLayoutManager(Activity));
            }
            _adapter.OnViewClicked += OnAdapterViewClicked;
            _adapter.OnViewDataBound += OnAdapterViewDataBound;
        }

		protected override void OnLoadingComplete()
		{
			base.OnLoadingComplete();
			Title = ViewModel.Category.Name;
            // Replaced on each load completion, whether or not one was set in OnViewCreated.
            _categoryList.SetLayoutManager(new LinearLayoutManager(Activity));
			SetupCategories();
		}

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Forces a collection of generations 0 and 1 once the view is torn down.
            GC.Collect(1, GCCollectionMode.Forced);
            _adapter.OnViewClicked -= OnAdapterViewClicked;
            _adapter.OnViewDataBound -= OnAdapterViewDataBound;
        }

        /// <summary>
        /// Example: 5 products plus the footer give ItemCount 6, so positions 0 to 4 get the
        /// product layout and position 5 gets the footer.
        /// </summary>
        public int LayoutForPosition(int position)
        {
            if (position != _adapter.ItemCount -1)
            {
                return Resource.Layout.Vendor_Category_ProductItem;
            }
            return _footerLayoutId;
         }

        public CategoryViewModel ViewModel => (CategoryViewModel)base.ViewModel;

        void OnAdapterViewClicked(object sender, SimpleRecyclerAdapter.RecyclerViewEventArgs e)
        {
            // The footer item is an int, so this type check ignores clicks on it.
            if (e.Data is Product)
            {
                ViewModel.SelectProductCommand.Execute(e.Data);
            }
        }

        void OnAdapterViewDataBound(object sender, SimpleRecyclerAdapter.RecyclerViewEventArgs e)
        {
            // Only the disclaimer footer needs data filled in after binding; other rows are left
            // to the bindings.
            if (LayoutForPosition(e.Position) == _disclaimerFooter)
            {
                (e.View as LinearLayout).SetLegendAndDisclaimers(ViewModel.HasDisclaimers, ViewModel.Configuration.ShowLegend, ViewModel.Disclaimers, GetLanguage("Disclaimer_Header_Label"));
            }
        }

        void SetupCategories()
        {
            if (ViewModel.Disclaimers != null && ViewModel.Disclaimers.Any())
            {
                _footerLayoutId = _disclaimerFooter;
            }
            List<object> items = new List<object>();
            items.AddRange(ViewModel.Category.Products);
            // The footer row's data is the layout id itself, added after all products so it lands
            // in the last position.
            items.Add(_footerLayoutId);
            _categoryList.ItemsSource = items;
        }
    }
}
