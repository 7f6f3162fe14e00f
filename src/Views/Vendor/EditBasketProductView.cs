/*
 * Edits a basket product's option groups in a recycler list whose adapter adds header and footer
 * rows. Once loading completes, the adapter gets the view model's toggle and edit commands and the
 * special-instructions length limit. The list then switches to a grid whose spans come from the
 * adapter, and a messenger subscription refreshes an option when its sub-options change. The
 * product is removed from the Remove menu item or when an incrementer asks for 0. The incrementer
 * handler is attached in OnCreate and OnResume and detached in OnPause and OnDestroy.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using AppCoreUI.Droid.Adapters;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Plugins.Messenger;
using AppCoreUI.DroidResources;
using AppCoreUI.Droid.Extensions;
using AppCore.Annotations;
using AppCore.Messaging.Messages;
using Android.Runtime;
using View = Android.Views.View;
using Android.Content.Res;
using Android.Graphics.Drawables;
using AppCore.ViewModels.Vendor;
using AppCore.Services;
using AppCoreUI.Droid.Accessibility;
using Resource = AppCoreUI.DroidResources.Resource;
using MvvmCross.Binding.Droid.BindingContext;

namespace AppCoreUI.Droid.Views.Vendor
{
    [HideBasket]
    public class EditBasketProductView : FragmentBase
	{
		MvxRecyclerView _recyclerView;
		OptionGroupRecyclerAdapter _adapter;
        MvxSubscriptionToken _token;

		protected override int LayoutId => Resource.Layout.Vendor_EditBasketProduct;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			_adapter = new OptionGroupRecyclerAdapter(BindingContext, Resource.Layout.Vendor_Product_Header, Resource.Layout.Vendor_Product_Footer);
			_adapter.IncrementerValueChangeRequested += OnIncrementerValueChangeRequested;
		// Required so the fragment gets OnCreateOptionsMenu and OnOptionsItemSelected calls.
		HasOptionsMenu = true;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			_recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.OptionGroups);
			_recyclerView.SetItemAnimator(new DefaultItemAnimator { SupportsChangeAnimations = true });

			_recyclerView.Adapter = _adapter;

			if (_recyclerView.GetLayoutManager() == null)
			{
				_recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
			}
            AddFocusCommand(view.FindViewById(Resource.Id.ContinueButton), ViewModel.ContinueCommand);
            AddFocusCommand(SetAdaFocusOnRemoveMenuItem, ViewModel.RemoveProductCommand);
        }

        public override void OnResume()
        {
			if (_adapter != null)
			{
				// Removing the handler before adding it keeps one subscription, even though
				// OnCreate has already attached it.
				_adapter.IncrementerValueChangeRequested -= OnIncrementerValueChangeRequested;
				_adapter.IncrementerValueChangeRequested += OnIncrementerValueChangeRequested;
			}

            base.OnResume();
        }

        public override void OnPause()
        {
			if (_adapter != null)
			{
				_adapter.IncrementerValueChangeRequested -= OnIncrementerValueChangeRequested;
			}
			
            base.OnPause();
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            Title = ViewModel.Product.Name;
			if (_adapter != null)
			{
				// Set only once loading completes, when the view model's commands and restaurant
				// data can be read.
				_adapter.ItemClickCommand = ViewModel.ToggleOptionCommand;
				_adapter.ItemEditCommand = ViewModel.EditOptionCommand;
				_adapter.SpecialInstructionsMaxLength = ViewModel.Restaurant.SpecialInstructionsMaxLength;
			}
            _recyclerView.SetLayoutManager(GetLayoutManager());
            // The token is kept so OnDestroy can unsubscribe. Each message refreshes the option
            // whose id it carries.
            _token = ViewModel.Messenger.Subscribe<SelectedSubOptionsChangedMessage>(msg => _adapter.NotifyOptionChanged(msg.Option.Id));
        }

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
            inflater.Inflate(Resource.Menu.Vendor_EditBasketProduct, menu);
			// The icon is tinted using the fragment view's context.
			menu.SetTintedIconToMenuItem(Resource.Id.MenuItemRemove, Resources.GetDrawable(Resource.Drawable.checkout_editproduct_delete), this.View.Context);
			// The null-conditional skips the title when the menu lacks this item.
			menu.FindItem(Resource.Id.MenuItemRemove)?.SetTitle(GetLanguage("EditBasketProduct_Menu_RemoveItem_Title"));
        }

		void RemoveProductFromBasket() => ViewModel.RemoveProductCommand.Execute();

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.MenuItemRemove)
			{
				RemoveProductFromBasket();
				return true;
			}
			
			return base.OnOptionsItemSelected(item);
		}

		public override void OnDestroy()
		{
			if (_adapter != null)
			{
				_adapter.IncrementerValueChangeRequested -= OnIncrementerValueChangeRequested;
			}
			// The messenger subscription lasts from load completion until the fragment is
			// destroyed, not only while it is resumed.
			ViewModel.Messenger.Unsubscribe<SelectedSubOptionsChangedMessage>(_token);
            base.OnDestroy();
		}

        /// <summary>
        /// The parameter is ignored. The menu item's view is looked up through the activity, and
        /// the method returns without action if the fragment is detached or the view is absent.
        /// </summary>
        void SetAdaFocusOnRemoveMenuItem(int unused)
        {
            var activity = Activity;
			if (activity == null)
            {
                return;
            }

            var removeMenuItem = activity.FindViewById(Resource.Id.MenuItemRemove);
            if (removeMenuItem == null)
            {
                return;
            }

            removeMenuItem.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
        }

        void OnIncrementerValueChangeRequested(object sender, int requestedValue)
        {
            // Only a request for 0 is handled here: it removes the whole product, and other values
            // are left to the adapter.
            if (requestedValue == 0)
			{
				RemoveProductFromBasket();
			}
        }

        RecyclerView.LayoutManager GetLayoutManager()
        {
            // Without an adapter there is no span lookup, so a plain vertical list is used.
            if (_adapter == null)
            {
                return new LinearLayoutManager(Activity);
            }

            var spanSizeLookup = new SpanSizeLookup(_adapter);
            // The grid's column count comes from the span lookup, so rows sized by that lookup
            // line up with the grid.
            var layout = new GridLayoutManager(Activity, spanSizeLookup.MaxColumnCount);
            layout.SetSpanSizeLookup(spanSizeLookup);
            return layout;
        }

        /// <summary>
        /// The as cast yields null when the bound view model is another type.
        /// </summary>
        EditBasketProductViewModel ViewModel => base.ViewModel as EditBasketProductViewModel;
	}
}
