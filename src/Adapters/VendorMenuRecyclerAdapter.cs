/*
 * Feeds a grid RecyclerView of menu entries, wrapping the bound items with an optional header row
 * and a footer row. SetItemsSource builds the list as the Vendor when its customer-facing message
 * has text, then the items, then the footer layout id; GetItemViewType maps positions back to
 * header, footer or regular, which drives holder creation, inflation and span size. Vendor must be
 * set before the items source, because HasHeader is read both when the list is built and when
 * positions are typed.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using OloApiClient.Entities;
using Application = Android.App.Application;
using System;
using System.Collections;
using System.Collections.Generic;
using View = Android.Views.View;
using MvvmCross.Binding.ExtensionMethods;
using AppCoreUI.Droid.Extensions;

namespace AppCoreUI.Droid.Adapters
{
	public class VendorMenuRecyclerAdapter : MvxRecyclerAdapter, ISpannableAdapter
	{
		private class HeaderViewHolder : MvxRecyclerViewHolder
		{
			public HeaderViewHolder(View view, IMvxAndroidBindingContext bindingContext) : base(view, bindingContext)
			{
			}
		}

		private class FooterViewHolder : MvxRecyclerViewHolder
		{
			public FooterViewHolder(View view, IMvxAndroidBindingContext bindingContext) : base(view, bindingContext)
			{
			}
		}

		/// <summary>
		/// View-type codes returned by GetItemViewType and switched on when holders are created and
		/// inflated.
		/// </summary>
		private const int LayoutTypeRegular = 1;
		private const int LayoutTypeFooter = 2;
		private const int LayoutTypeHeader = 3;
        private const int SingleColumnSpan = 1;
		private readonly Color _backgroundColor;

		public VendorMenuRecyclerAdapter(IMvxAndroidBindingContext bindingContext, Color backgroundColor) : base(bindingContext)
		{
            _backgroundColor = backgroundColor;
        }

        public Restaurant Vendor { get; set; }
		/// <summary>
		/// A header exists only when a Vendor is set and its customer-facing message has visible
		/// text.
		/// </summary>
		public bool HasHeader => !string.IsNullOrWhiteSpace(Vendor?.CustomerFacingMessage);

		public override int GetItemViewType(int position)
		{
            // if the header exists, and is the first item, it is a header
            if (HasHeader && position == 0)
                return LayoutTypeHeader;

			// The last position is the footer: with a header and three items ItemCount is 5,
			// giving the header at 0, regular rows at 1 to 3 and the footer at 4.
			var footerPosition = ItemCount - 1;
			return position == footerPosition ? LayoutTypeFooter : LayoutTypeRegular;
		}

		protected override void SetItemsSource(IEnumerable value)
		{
			// if nothing here, don't bother adding a footer
			if (value == null || value.Count() == 0)
			{
				// An empty source gets no header either, so nothing is shown.
				base.SetItemsSource(value);
				return;
			}

			// create wrapper
			var newList = new List<object>();

			// if header available, first item is header
			if (HasHeader)
				newList.Add(Vendor);

			// then add items
			foreach (var item in value)
			{
				// The footer entry is the footer layout id itself and becomes the footer row's
				// data context.
				newList.Add(item);
			}

			// lastly, footer
			newList.Add(Resource.Layout.EmptyFooter);

			// just use base to manage items
			base.SetItemsSource(newList);
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
            if (viewType == LayoutTypeHeader)
            {
                // Header and footer holders get a fresh binding context on the parent's context,
                // sharing the adapter's inflater holder; regular rows go through the base.
                var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
                return new HeaderViewHolder(
                    InflateViewForHolder(parent, viewType, bindingContext),
                    bindingContext);
            }
                
            if (viewType == LayoutTypeFooter)
            {
                var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
                return new FooterViewHolder(
                    InflateViewForHolder(parent, viewType, bindingContext),
                    bindingContext);
            }

            return base.OnCreateViewHolder(parent, viewType);
		}

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            if (viewType == LayoutTypeHeader)
                return bindingContext
                    .BindingInflate(Resource.Layout.Vendor_VendorMenu_CustomerFacingMessage_Item, parent, false);

            if (viewType == LayoutTypeFooter)
                return bindingContext.BindingInflate(Resource.Layout.EmptyFooter, parent, false);

            return bindingContext.BindingInflate(ItemTemplateId, parent, false);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // Only regular rows are expected to contain the Category view that takes the
            // pressed-state background colour.
            if (GetItemViewType(position) == LayoutTypeRegular)
            {
                var viewToColor = holder.ItemView.FindViewById(Resource.Id.Category);
                viewToColor.AddPressedBackgroundState((int)_backgroundColor);
            }
        }
        
        public int MaxColumnCount
        {
            get
            {
                // max column amount that will fit for range
                var resources = Application.Context.Resources;
                // Usable width in dp: pixels divided by density, less 30.
                var screenWidthDp = (int)(resources.DisplayMetrics.WidthPixels / resources.DisplayMetrics.Density) - 30;

                // A column is at most half the width and at most 192 dp: 1080 px at density 3
                // gives 330 dp and 2 columns of 165; 1600 px at density 2 gives 770 dp and 4
                // columns of 192.
                var columnMaxWidth = System.Math.Min(screenWidthDp / 2, 192);
                return screenWidthDp / columnMaxWidth;
            }
        }

        public int SpanSizeForPosition(int position)
        {
            var layoutType = GetItemViewType(position);

            // Header and footer take the full column count so each sits alone on its row; regular
            // items take one column.
            return layoutType == LayoutTypeHeader || layoutType == LayoutTypeFooter
                ? MaxColumnCount
                : SingleColumnSpan;
        }
	}
}
