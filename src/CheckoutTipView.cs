/*
 * Shows the checkout tip screen. After loading, it fills a tip view from the current basket. It
 * also wires the continue button and each payment option row, so that tapping either copies the
 * entered tip into the view model before running that control's command. Handlers attached to
 * payment rows are recorded so they can be detached, and the record cleared, when the view is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Views;
using MvvmCross.Platform;
using MvvmCross.Localization;
using AppCore;
using AppCore.Annotations;
using AppCore.Extensions;
using AppCore.Payments.Abstract;
using AppCore.ViewModels.Checkout;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.Droid.Logging;
using AppCoreUI.Droid.Animations;
using AppCoreUI.Droid.Decorators;
using AppCoreUI.Droid.Views;
using Android.Support.V7.Widget;
using AppCore.ViewModels.Adapters.Checkout;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid
{
    [HideBasket]
    public class CheckoutTipView : FragmentBase
    {
        TipView _tipView;

        /// <summary>
        /// Pairs each payment option view with the exact delegate attached to it. Each handler is
        /// an anonymous lambda, so OnDestroyView needs this list to unsubscribe it.
        /// </summary>
        List<(Android.Views.View, EventHandler)> _tapHandlers = new List<(Android.Views.View, EventHandler)>();

        protected override int LayoutId => Resource.Layout.Checkout_TipView;

        CheckoutTipViewModel ViewModel => (CheckoutTipViewModel)base.ViewModel;

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _tipView = view.FindViewById<TipView>(Resource.Id.LinearLayoutTip);

            TextView buttonHeader = view.FindViewById<TextView>(Resource.Id.ButtonContainer);
            buttonHeader.Click += OnButtonClicked;
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            Title = GetLanguage("CheckoutTip_Title");

            // If the layout has no tip view, neither the tip fields nor the payment rows are set
            // up.
            if (_tipView == null)
            {
                return;
            }

            _tipView.Value = ViewModel.CurrentBasket.Tip;
            _tipView.SuggestedTipPercentage = ViewModel.CurrentBasket.SuggestedTipPercentage;
            _tipView.SuggestedTipAmount = ViewModel.CurrentBasket.SuggestedTipAmount;
            _tipView.SubTotal = ViewModel.CurrentBasket.SubTotal;

            LinearLayout paymentOptionsContainer = View.FindViewById<LinearLayout>(Resource.Id.PaymentOptionsContainer);

            if (paymentOptionsContainer == null)
            {
                return;
            }

            // Child i of the container is matched to payment option i by position. The children
            // must therefore follow the order of ViewModel.PaymentOptions, and there must be at
            // least as many options as children.
            for (int i = 0; i < paymentOptionsContainer.ChildCount; i++)
            {
                // Captured per iteration so each handler runs the command with its own option.
                var option = ViewModel.PaymentOptions[i];
                var handler = new EventHandler((sender, e) =>
                {
                    // The tip is copied first so the selection command works with the value
                    // currently entered in the tip view.
                    ViewModel.Tip = _tipView.Value;
                    ViewModel.SelectPaymentOptionCommand.Execute(option);
                });

                var view = paymentOptionsContainer.GetChildAt(i);
                view.Click += handler;
                _tapHandlers.Add((view, handler));
            }
        }

        public override void OnDestroyView()
        {
            TextView button = this.View.FindViewById<TextView>(Resource.Id.ButtonContainer);
            button.Click -= OnButtonClicked;

            foreach ((var view, var handler) in _tapHandlers)
            {
                view.Click -= handler;
            }

            // Cleared so handlers already removed are not removed again by a later destroy.
            _tapHandlers.Clear();

            base.OnDestroyView();
        }

        void OnButtonClicked(object sender, EventArgs e)
        {
            ViewModel.Tip = _tipView.Value;
            ViewModel.ContinueCommand.Execute(null);
        }
    }
}
