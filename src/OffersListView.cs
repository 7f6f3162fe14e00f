/*
 * Lists the user's loyalty offers in a recycler view, with a footer entry after the offers. The
 * fragment acts as its adapter's layout mapper: it picks the footer layout for the last position
 * and the item layout for every other position. Adapter events give non-footer rows a pressed
 * background state and turn taps on reward rows into the view offer command. When loading
 * completes, it also fills in the empty-list message and a tinted image.
 */
using System.Collections.Generic;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using MvvmCross.Platform;
using MvvmCross.Droid.Support.V7.RecyclerView;
using AppCore;
using AppCore.Extensions;
using AppCore.Payments.Abstract;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.Droid.Logging;
using AppCoreUI.Droid.Animations;
using AppCoreUI.Droid.Decorators;
using AppCoreUI.Droid.Views;
using AppCore.Providers.Abstract;
using AppCore.Constants;
using AppCoreUI.DroidResources;
using OloApiClient.Entities;
using Android.Support.V4.Content;
using Android.Graphics.Drawables;

namespace AppCoreUI.Droid
{
	public class OffersListView : FragmentBase, ILayoutMapper
	{
		protected override int LayoutId => Resource.Layout.User_OffersList;

		OffersListViewModel ViewModel
		{
			get { return (OffersListViewModel)base.ViewModel; }
		}

		/// <summary>
		/// The footer's layout id is both its list item and the marker used to tell footer rows
		/// apart when views are inflated.
		/// </summary>
		readonly int _footerLayoutId = Resource.Layout.EmptyFooter;

		private MvxRecyclerView _offersList;
		private SimpleRecyclerAdapter _adapter;
		private Android.Graphics.Color _backgroundColor;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			_backgroundColor = Activity.GetThemeColor(Resource.Attribute.olo_color_background);
			// Created in OnCreate so the adapter outlives view recreation. Its events are attached
			// in OnViewCreated and detached in OnDestroyView.
			_adapter = new SimpleRecyclerAdapter(BindingContext, this);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			_offersList = view.FindViewById<MvxRecyclerView>(Resource.Id.OffersList);

			_offersList.SetItemAnimator(new Android.Support.V7.Widget.DefaultItemAnimator() { SupportsChangeAnimations = true });

			_offersList.AddItemDecoration(new Decorators.DividerItemDecoration(Activity));
			_offersList.HasFixedSize = true;
			_offersList.Adapter = _adapter;

			// A linear layout manager is set here only if the layout did not already provide one.
			if (_offersList.GetLayoutManager() == null)
			{
				_offersList.SetLayoutManager(new LinearLayoutManager(this.Activity));
			}

			_adapter.OnViewInflated += OnAdapterViewInflated;
			_adapter.OnViewClicked += OnAdapterViewClicked;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			_adapter.OnViewInflated -= OnAdapterViewInflated;
			_adapter.OnViewClicked -= OnAdapterViewClicked;
		}

		/// <summary>
		/// Only the last position maps to the footer, which relies on SetOffers adding the footer
		/// last. Example: three offers give four items, and position 3 gets the footer layout.
		/// </summary>
		public int LayoutForPosition(int position)
		{
			if (position != _adapter.ItemCount - 1)
			{
				return Resource.Layout.User_OffersListItem;
			}

			return _footerLayoutId;
		}

		protected override void OnLoadingComplete()
		{
			base.OnLoadingComplete();

			Title = GetLanguage("OffersList_Title");

			_offersList.SetLayoutManager(new LinearLayoutManager(this.Activity));

			string message = ViewModel.Language.GetText("Offers_EmptyList_Text");
			View emptyContainer = this.View.FindViewById(Resource.Id.EmptyOffersContainer);

			TextView emptyMessage = emptyContainer.FindViewById<TextView>(Resource.Id.DisplayText);
			emptyMessage.Text = message;

			Drawable emptyDrawable = Resources.GetDrawable(Resource.Drawable.offers_noresults);
			emptyDrawable.SetLegacyTint(Context.GetThemeColor(Resource.Attribute.olo_color_body_accent));

			ImageView emptyImage = emptyContainer.FindViewById<ImageView>(Resource.Id.NoResultsImage);
			emptyImage.SetImageDrawable(emptyDrawable);

			SetOffers();
		}

		/// <summary>
		/// Offers and the footer id share one object list. With no offers, the list holds only the
		/// footer.
		/// </summary>
		void SetOffers()
		{
			var items = new List<object>();
			items.AddRange(ViewModel.Offers);
			items.Add(_footerLayoutId);

			_offersList.ItemsSource = items;
		}

		void OnAdapterViewInflated(object sender, SimpleRecyclerAdapter.ViewInflatedEventArgs e)
		{
			// Rows inflated from any layout other than the footer get a pressed state over the
			// theme background colour.
			if (e.LayoutId != _footerLayoutId)
			{
				e.View.AddPressedBackgroundState(_backgroundColor);
			}
		}

		void OnAdapterViewClicked(object sender, SimpleRecyclerAdapter.RecyclerViewEventArgs e)
		{
			// Only LoyaltyReward items run the command, so a tap on the footer, whose item is an
			// int, does nothing.
			if(e.Data is LoyaltyReward)
			{
				ViewModel.ViewOfferCommand.Execute(e.Data);
			}
		}
	}
}
