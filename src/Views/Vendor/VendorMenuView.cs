/*
 * Shows the restaurant's menu categories in a recycler view, laid out either as a divided list or
 * as a grid of tiles according to the view model's CategoryDisplayStyle, with a floating checkout
 * button. OnViewCreated builds the recycler view and adapter. OnLoadingComplete hands the adapter
 * the restaurant and categories and applies the current style. While the fragment is resumed it
 * listens for CategoryDisplayStyle changes and reapplies the layout, and it refreshes the checkout
 * text on load and on each resume.
 */
using Android.OS;
using Android.Views;
using AppCore.Configuration;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Decorators;
using AppCoreUI.Droid.Extensions;
using AppCore.Annotations;
using AppCore.ViewModels.Vendor;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Core.ViewModels;
using System;
using System.ComponentModel;
using Android.Support.V7.Widget;

namespace AppCoreUI.Droid.Views.Vendor
{
    public class VendorMenuView : FragmentBase
    {
        private FloatingCallToActionButton _checkoutButton;
        private MvxRecyclerView _recyclerView;
        private Decorators.DividerItemDecoration _divider;
        private VendorMenuRecyclerAdapter _adapter;

        protected override int LayoutId => AppCoreUI.DroidResources.Resource.Layout.Vendor_VendorMenu;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _checkoutButton = view.FindViewById<FloatingCallToActionButton>(AppCoreUI.DroidResources.Resource.Id.Checkout);
            _recyclerView = view.FindViewById<MvxRecyclerView>(AppCoreUI.DroidResources.Resource.Id.VendorMenuList);

            // Keeps a layout manager set in the layout file; otherwise starts with a vertical list
            // until UpdateRecyclerView picks the style.
            if (_recyclerView.GetLayoutManager() == null)
            {
                _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            }

            _recyclerView.SetItemAnimator(new DefaultItemAnimator { SupportsChangeAnimations = true });
            _recyclerView.HasFixedSize = true;
            // The adapter receives the theme's background colour.
            _adapter = new VendorMenuRecyclerAdapter(BindingContext, Activity.GetThemeColor(AppCoreUI.DroidResources.Resource.Attribute.olo_color_background));
            _recyclerView.Adapter = _adapter;
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            Title = GetLanguage("VendorMenu_Title");
            _adapter.Vendor = ViewModel.Restaurant;
            _recyclerView.ItemsSource = ViewModel.Categories;
            updateCheckoutText();
            UpdateRecyclerView();
        }

        public override void OnResume()
        {
            base.OnResume();
            updateCheckoutText();
            // Paired with the removal in OnPause, so the handler is attached only while the
            // fragment is resumed.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ViewModel.CategoryDisplayStyle))
            {
                UpdateRecyclerView();
            }
        }

        private void UpdateRecyclerView()
        {
            // ViewModel uses an as-cast, so it is null when the base view model is missing or of
            // another type.
            if (ViewModel == null)
            {
                return;
            }

            // AddItemDecoration below only adds decorations, so the divider added for an earlier
            // List style is removed first.
            _recyclerView.InvalidateItemDecorations();
            // _divider stays null until the List style is first applied.
            if (_divider != null)
            {
                _recyclerView.RemoveItemDecoration(_divider);
            }

            // List and Tile each replace the layout manager and item template. Any other style
            // gets no divider and keeps the previous manager and template.
            switch (ViewModel.CategoryDisplayStyle)
            {
                case DisplayStyle.List:
                    _recyclerView.Adapter.ItemTemplateId = AppCoreUI.DroidResources.Resource.Layout.Vendor_VendorMenu_CategoryListItem;
                    _divider = new Decorators.DividerItemDecoration(Activity);
                    _recyclerView.AddItemDecoration(_divider);
                    _recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
                    break;
                case DisplayStyle.Tile:
                    var spanSizeLookup = new SpanSizeLookup(_adapter);
                        // SpanSizeLookup, built from the adapter, sets the grid's column count to
                        // its MaxColumnCount and gives each item its span.
                        var layoutManager = new GridLayoutManager(Activity, spanSizeLookup.MaxColumnCount);
                        layoutManager.SetSpanSizeLookup(spanSizeLookup);
                        _recyclerView.SetLayoutManager(layoutManager);

                        _recyclerView.Adapter.ItemTemplateId = AppCoreUI.DroidResources.Resource.Layout.Vendor_VendorMenu_CategoryTileItem;
                    break;
            }
        }

        private void updateCheckoutText()
        {
            // Returns early when the button has not been found, as happens before OnViewCreated
            // has run.
            if (_checkoutButton == null)
            {
                return;
            }

            // With no basket the button shows the plain review text; otherwise the localized text
            // is formatted with TiplessTotal.
            _checkoutButton.ActionText = ViewModel.CurrentBasket == null
                ? GetLanguage("VendorMenu_ReviewBasket")
                : GetLanguage("VendorMenu_ReviewBasketTotal", ViewModel.TiplessTotal);
        }

        private VendorMenuViewModel ViewModel => base.ViewModel as VendorMenuViewModel;
    }
}
