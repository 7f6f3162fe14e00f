/*
 * Final checkout screen for placing the order. It makes the delivery-charge info icon visible,
 * gives the check-in tutorial icon a content description, and registers focus handling for the tip
 * and place-order commands. Each icon opens a non-cancelable confirm dialog targeted at this
 * fragment with its own request code. When that dialog returns a result, OnActivityResult puts
 * accessibility focus back on the icon that opened it.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCore.Annotations;
using AppCore.Extensions;
using AppCore.ViewModels.Checkout;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using OloApiClient.Entities;

namespace AppCoreUI.Droid.Views.Checkout
{
	[HideBasket]
	public class PlaceOrderView : FragmentBase
	{
        /// <summary>
        /// Request codes that tell the two info dialogs apart when they report back to
        /// OnActivityResult.
        /// </summary>
        const int RequestCodeShowDispatchDescription = 100000;
        const int RequestCodeShowManualFireTutorial = 100001;

        ImageView _dispatchDeliveryChargeDescription;
        ImageView _checkInTutorial;

        protected override int LayoutId => Resource.Layout.Checkout_PlaceOrder;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
            base.OnViewCreated(view, savedInstanceState);

            _dispatchDeliveryChargeDescription = view.FindViewById<ImageView>(Resource.Id.dispatch_deliverychargedescription);
            _dispatchDeliveryChargeDescription.Visibility = ViewStates.Visible;
            _checkInTutorial = view.FindViewById<ImageView>(Resource.Id.checkin_tutorial);
            // The description comes from the restaurant's manual-fire text in the view model's
            // language.
            _checkInTutorial.ContentDescription = ViewModel.Restaurant.GetAboutManualFire(ViewModel.Language);

            // Pairs SetTipCommand with OnTipActionFinished, and PlaceOrderCommand with the
            // ButtonContainer view, through the base AddFocusCommand helper.
            AddFocusCommand(OnTipActionFinished, ViewModel.SetTipCommand);
			AddFocusCommand(Resource.Id.ButtonContainer, ViewModel.PlaceOrderCommand);
		}

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // The result code is not checked, so any result for either request returns focus to
            // its icon.
            if (requestCode == RequestCodeShowDispatchDescription)
            {
                _dispatchDeliveryChargeDescription?.DoubleSetAdaFocus();
            }
            else if (requestCode == RequestCodeShowManualFireTutorial)
            {
                _checkInTutorial?.DoubleSetAdaFocus();
            }
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            Title = GetLanguage("PlaceOrder_Title");
            // Click handlers are attached once loading completes and are removed in OnDestroyView.
            _dispatchDeliveryChargeDescription.Click += ClickDispatchChargeDescription;
            _checkInTutorial.Click += ClickCheckInTutorial;
        }

        void OnTipActionFinished(int ignored)
        {
            // A positive tip leaves focus where it is. With no tip, accessibility focus moves to
            // the add-tip button after NativeAdaFocusDelayMilliseconds. For example, a tip of 2.50
            // returns here, while a tip of 0 moves focus.
            if (ViewModel.CurrentBasket.Tip > decimal.Zero)
            {
                return;
            }

            View?.FindViewById(Resource.Id.AddTipButton)?.SetAdaFocus(NativeAdaFocusDelayMilliseconds);
        }

        void ClickDispatchChargeDescription(object sender, EventArgs e)
        {
            // The title is the localized about-dispatch text, formatted with the restaurant's
            // friendly name for dispatch delivery.
            string dispatchDescription = DeliveryMode.Dispatch.GetFriendlyDescription(ViewModel.Restaurant);
            var dispatchChargeDescription = ConfirmDialogFragment.GetInstanceWithTitle(
                    GetLanguage("PlaceOrder_AboutDispatch", dispatchDescription),
                    message: GetLanguage("Dispatch_DeliveryChargeDescription"));

            // Back presses and outside taps cannot close the dialog, so it closes through its
            // button. The target fragment and request code route its result back to this fragment.
            dispatchChargeDescription.Cancelable = false;
            dispatchChargeDescription.SetTargetFragment(this, RequestCodeShowDispatchDescription);
            dispatchChargeDescription.Show(FragmentManager, "dispatchDeliveryChargeDescription");
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // The null checks cover the case where OnViewCreated never assigned the icons.
            if (null != _dispatchDeliveryChargeDescription)
            {
                _dispatchDeliveryChargeDescription.Click -= ClickDispatchChargeDescription;    
            }
            
            if (null != _checkInTutorial)
            {
                _checkInTutorial.Click -= ClickCheckInTutorial;    
            }
        }

        void ClickCheckInTutorial(object sender, EventArgs e)
        {
            var manualFireLabel = ViewModel.Restaurant.GetManualFireLabel(ViewModel.Language);
            var checkInTutorial = ConfirmDialogFragment.GetInstanceWithTitle(
                    ViewModel.Restaurant.GetAboutManualFire(ViewModel.Language),
                    GetLanguage("ManualFire_Tutorial"));

            // This follows the same pattern as the dispatch dialog. nameof produces the tag
            // "checkInTutorial".
            checkInTutorial.Cancelable = false;
            checkInTutorial.SetTargetFragment(this, RequestCodeShowManualFireTutorial);
            checkInTutorial.Show(FragmentManager, nameof(checkInTutorial));
        }

		PlaceOrderViewModel ViewModel => (PlaceOrderViewModel)base.ViewModel;
	}
}
