/*
 * Drives the Android checkout basket screen. After loading, it fills the wanted-time,
 * delivery-mode and address rows, inflates one row per basket product and shows applied rewards.
 * It redraws these whenever the view model reports a CurrentBasket or LoyaltyScheme change. Every
 * user choice goes through a dialog fragment that targets this fragment with its own request code,
 * and OnActivityResult routes each code to a handler. That handler either runs the matching view
 * model command or, on cancel, puts accessibility focus back on the control that started the flow.
 * Product row handlers are kept by row position so they can be detached before rows are rebuilt
 * and when the view is destroyed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCore.Converters;
using AppCore.Extensions;
using AppCore.ViewModels.Checkout;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using OloApiClient.Entities;
using Object = Java.Lang.Object;

using static AppCore.Extensions.DisplayExtensions;

namespace AppCoreUI.Droid.Views.Checkout
{
    /// <summary>
    /// Basket fragment that reads every basket value it shows from the BasketViewModel each time it
    /// redraws, instead of keeping copies in fields.
    /// </summary>
    [AppCore.Annotations.HideBasket]
    public class BasketView : FragmentBase
    {
        /// <summary>
        /// The converters are called directly, with null target type, parameter and culture, to
        /// produce row text without data binding.
        /// </summary>
        readonly BasketProductDescriptionValueConverter _productDescriptionConverter 
            = new BasketProductDescriptionValueConverter();
        readonly BasketProductNameValueConverter _productNameConverter 
            = new BasketProductNameValueConverter();
        /// <summary>
        /// Click handler per product row, keyed by the row's 0-based position in
        /// CurrentBasket.Products. It is filled only for online orders, so a position can have no
        /// entry. CleanHandlers looks views up by the same position, so keys must match child
        /// indexes.
        /// </summary>
        readonly Dictionary<int, EventHandler> _clickHandlers 
            = new Dictionary<int, EventHandler>();
        /// <summary>
        /// Long-click handler for every product row, keyed by the same row position as
        /// _clickHandlers.
        /// </summary>
        readonly Dictionary<int, EventHandler<View.LongClickEventArgs>> 
            _longClickHandlers = new Dictionary<int, EventHandler<View.LongClickEventArgs>>();
        /// <summary>
        /// Each dialog is given one of these codes through SetTargetFragment, and OnActivityResult
        /// uses it to tell which dialog answered, so the codes must stay distinct within this
        /// fragment.
        /// </summary>
        const int REQUEST_CODE_REDEEM_DIALOG = 20006;
        const int REQUEST_CODE_REMOVE_COUPON_DIALOG = 20007;
        const int REQUEST_CODE_WANTED_TIME_DIALOG = 20008;
        const int REQUEST_CODE_WANTED_TIME_PICKER_DIALOG = 20009;
        const int REQUEST_CODE_REMOVE_ITEM = 20010;
        const int REQUEST_CODE_DELIVERY_MODE = 20011;
        const int REQUEST_CODE_REDEEM_WHEN_OFFER_PRESENT_DIALOG = 20013;
        /// <summary>
        /// Default id for OnRemoveProductActionFinished. When no row carries this tag, focus falls
        /// back to the first product row.
        /// </summary>
        const int UnknownProductId = -1;
        const int RequestCodeShowManualFireTutorial = 20015;
        const int RequestCodeShowDispatchDescription = 20016;

        private const string FRAGMENT_TAG_APPLY_REWARD_OVER_COUPON_DIALOG = "applyRewardOverCouponDialog";

        protected override int LayoutId => Resource.Layout.Checkout_Basket;

        TextView _textAppliedRewards;
        private TextView _buttonRewards;
        TextView _deliveryAddressDescription;
        TextView _deliveryModeDescription;
        TextView _wantedTimeDescription;
        LinearLayout _deliveryModeContainer;
        LinearLayout _wantedTimeContainer;
        LinearLayout _deliveryAddressContainer;
        LinearLayout _productList;
        LinearLayout _rewardsContainer;
        View _couponInfo;
        TextView _checkoutButton;
        /// <summary>
        /// Kept so OnDeliveryModeDialogFinished can dismiss the same dialog instance it opened.
        /// </summary>
        RadioDialogFragment _deliveryModeDialog;
        AppCoreUI.Droid.Controls.VendorInfoHeader _vendorInfo;
        ImageView _checkInTutorial;
        ImageView _dispatchDeliveryChargeDescription;

        /// <summary>
        /// Looks up the views and attaches the click handlers that don't depend on the restaurant's
        /// supported modes. The row handlers that do depend on them are attached later, in
        /// OnLoadingComplete.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _couponInfo = view.FindViewById(Resource.Id.CouponInfo);
            _couponInfo.Click += OnCouponInfoClicked;
            _couponInfo.SetAccessibilityDelegate(new ViewAccessibilityDelegate(typeDecorator: new ButtonTypeDecorator()));
            _productList = View.FindViewById<LinearLayout>(Resource.Id.LinearLayoutItems);
            _wantedTimeContainer = view.FindViewById<LinearLayout>(Resource.Id.WantedTimeContainer);
            _wantedTimeDescription = view.FindViewById<TextView>(Resource.Id.WantedTimeDescription);
            _deliveryModeContainer = view.FindViewById<LinearLayout>(Resource.Id.DeliveryModeContainer);
            _deliveryModeDescription = view.FindViewById<TextView>(Resource.Id.DeliveryModeDescription);
            _deliveryAddressContainer = view.FindViewById<LinearLayout>(Resource.Id.DeliveryAddressContainer);
            _deliveryAddressDescription = view.FindViewById<TextView>(Resource.Id.DeliveryAddressDescription);
            _buttonRewards = View.FindViewById<TextView>(Resource.Id.ButtonRewards);
            _rewardsContainer = View.FindViewById<LinearLayout>(Resource.Id.RewardsContainer);
            _vendorInfo = View.FindViewById<AppCoreUI.Droid.Controls.VendorInfoHeader>(Resource.Id.VendorInfo);
            _checkInTutorial = view.FindViewById<ImageView>(Resource.Id.checkin_tutorial);
            // Gives the icon a spoken description from restaurant text, so ViewModel.Restaurant
            // must already be set when the view is created.
            _checkInTutorial.ContentDescription = ViewModel.Restaurant.GetAboutManualFire(ViewModel.Language);
            _checkInTutorial.Click += ClickCheckInTutorial;
            _dispatchDeliveryChargeDescription = view.FindViewById<ImageView>(Resource.Id.dispatch_deliverychargedescription);
            _dispatchDeliveryChargeDescription.ContentDescription = GetAboutDispatchTitle();
            _dispatchDeliveryChargeDescription.Click += ClickDispatchDeliveryChargeDescription;
            _checkoutButton = view.FindViewById<TextView>(Resource.Id.ButtonContainer);

            // Registers focus callbacks or target views with the base fragment for each group of
            // commands. The callbacks in this file take an int that they ignore. Rewards use a
            // fixed 500 ms focus delay instead of the shared native delay.
            AddFocusCommand(OnDeliveryModeActionFinished, ViewModel.SetDispatchCommand, ViewModel.SetPickupCommand, ViewModel.SetCurbsideCommand, ViewModel.SetDeliveryCommand, ViewModel.SetDriveThruCommand, ViewModel.ListDeliveryAddressesCommand);
            AddFocusCommand(_deliveryAddressContainer, ViewModel.ListDispatchAddressesCommand);
            AddFocusCommand(OnWantedTimeActionFinished, ViewModel.SetWantedTimeCommand, ViewModel.SetWantedAsapCommand, ViewModel.SetWantedManualFireCommand);
            AddFocusCommand(OnCouponActionFinished, ViewModel.ApplyCouponCommand, ViewModel.RemoveCouponCommand);
            AddFocusCommand(_ => { OnRewardsActionFinished(focusDelay: 500); }, ViewModel.LoyaltyCommand);
            AddFocusCommand(_ => { OnRemoveProductActionFinished(); }, ViewModel.RemoveProductCommand);
            AddFocusCommand(_checkoutButton, ViewModel.CheckoutCommand);
        }

        /// <summary>
        /// Moves accessibility focus to the delivery mode row and announces it after the shared
        /// delay. The null check covers a row that was not found. Dialog cancel paths call this
        /// with 0.
        /// </summary>
        private void OnDeliveryModeActionFinished(int unused)
        {
            _deliveryModeContainer?.SetAdaFocus(focusDelayMs: NativeAdaFocusDelayMilliseconds, announce: true);
        }

        private void OnWantedTimeActionFinished(int unused)
        {
            _wantedTimeContainer?.SetAdaFocus(focusDelayMs: NativeAdaFocusDelayMilliseconds, announce: true);
        }

        private void OnCouponActionFinished(int unused)
        {
            _couponInfo?.SetAdaFocus(focusDelayMs: NativeAdaFocusDelayMilliseconds, announce: true);
        }

        /// <summary>
        /// Unlike the other focus helpers, the delay defaults to 0 and there is no null check. The
        /// LoyaltyCommand path passes 500.
        /// </summary>
        private void OnRewardsActionFinished(int focusDelay = 0)
        {
            _buttonRewards.SetAdaFocus(focusDelayMs: focusDelay, announce: true);
        }

        /// <summary>
        /// Focuses the product row whose Tag equals productId, or the first row when none matches.
        /// With no rows left it focuses the subtotal row instead. For example, cancelling removal
        /// of product 42 focuses the row that UpdateUIFromBasket tagged with 42.
        /// </summary>
        private void OnRemoveProductActionFinished(long productId = UnknownProductId)
        {
            if (_productList.ChildCount == 0)
            {
                this.View.FindViewById<TableRow>(Resource.Id.SubtotalRow).SetAdaFocus(focusDelayMs: NativeAdaFocusDelayMilliseconds, announce: true);
                return;
            }

            // FindViewWithTag compares by equality, so the id must match the value stored as the
            // row's Tag.
            var productView = _productList.FindViewWithTag(productId) ?? _productList.GetChildAt(0);
            productView.SetAdaFocus(focusDelayMs: NativeAdaFocusDelayMilliseconds, announce: true);
        }

        /// <summary>
        /// The same localized title serves as the dispatch dialog's title and as the icon's spoken
        /// description.
        /// </summary>
        private string GetAboutDispatchTitle()
        {
            var deliveryTypeName = DeliveryMode.Dispatch.GetFriendlyDescription(ViewModel.Restaurant);
            return GetLanguage("Basket_AboutDispatch", deliveryTypeName);
        }

        private void ClickDispatchDeliveryChargeDescription(object sender, EventArgs e)
        {
            // One "Ok" button and no cancel text. The dialog is non-cancelable, so it closes only
            // through the button, and its result returns focus to the icon.
            var fragment = ConfirmDialogFragment.GetInstanceWithTitle(GetAboutDispatchTitle(), GetLanguage("Dispatch_DeliveryChargeDescription"), "Ok", null, null);
            fragment.Cancelable = false;
            fragment.SetTargetFragment(this, RequestCodeShowDispatchDescription);
            fragment.Show(FragmentManager, "dispatchDeliveryChargeDescription");
        }

        /// <summary>
        /// The coupon row toggles: with a coupon already applied it offers removal, otherwise it
        /// starts redemption.
        /// </summary>
        private void OnCouponInfoClicked(object sender, EventArgs e)
        {
            if (ViewModel.CurrentBasket.Coupon != null)
            {
                RemoveCoupon();
            }
            else
            {
                RedeemCoupon();
            }
        }

        /// <summary>
        /// Does nothing when CouponDiscount is nonzero. With zero discount,
        /// WarnAboutCouponRedemption decides whether a confirm warning comes first. An OK on that
        /// warning leads to DisplayEnterCouponDialog through
        /// OnRedeemWhenOfferPresentDialogFinished.
        /// </summary>
        private void RedeemCoupon()
        {
            if (ViewModel.CurrentBasket.CouponDiscount == 0 && ViewModel.WarnAboutCouponRedemption)
            {
                DisplayCouponRewardWarningDialog();
            }
            else if (ViewModel.CurrentBasket.CouponDiscount == 0)
            {
                DisplayEnterCouponDialog();
            }
        }

        private void DisplayCouponRewardWarningDialog()
        {
            var dialogTitle = GetLanguage("Basket_RedeemCouponPrompt");
            var dialogDescription = GetLanguage("Basket_RedeemCouponDescription");
            var dialogOkText = GetLanguage("Basket_DialogOkPrompt");
            var dialogCancelText = GetLanguage("Basket_DialogCancelPrompt");

            var fragment = ConfirmDialogFragment.GetInstanceWithTitle(dialogTitle, dialogDescription, dialogOkText, dialogCancelText);

            fragment.SetTargetFragment(this, REQUEST_CODE_REDEEM_WHEN_OFFER_PRESENT_DIALOG);
            fragment.Show(FragmentManager, "redeemOfferPresentDlg");
        }

        /// <summary>
        /// An OK here runs RemoveCouponCommand in OnRemoveCouponDialogFinished. A cancel returns
        /// focus to the coupon row.
        /// </summary>
        private void RemoveCoupon()
        {
            var fragment = ConfirmDialogFragment.GetInstance(GetLanguage("Basket_RemoveCouponPrompt"), GetLanguage("Basket_DialogRemovePrompt"), GetLanguage("Basket_DialogCancelPrompt"));
            fragment.SetTargetFragment(this, REQUEST_CODE_REMOVE_COUPON_DIALOG);
            fragment.Show(FragmentManager, "removeCouponDlg");
        }

        /// <summary>
        /// The code the user types comes back in the result Intent under the "result" extra.
        /// </summary>
        private void DisplayEnterCouponDialog()
        {
            var fragment = TextInputDialogFragment.GetInstance(GetLanguage("Basket_EnterCouponCode"), GetLanguage("Basket_CouponCodePlaceholder"), null, "Ok", "Cancel");
            fragment.SetTargetFragment(this, REQUEST_CODE_REDEEM_DIALOG);
            fragment.Show(FragmentManager, "textInputDlg");
        }

        private void OnAddressClicked(object s, EventArgs a)
        {
            ViewModel.ListDeliveryAddressesCommand.Execute();
        }

        /// <summary>
        /// Preselects the basket's current time mode by its index in SupportedTimeModes. The chosen
        /// index comes back as "selectedIndex" and is mapped through the same list, so the list
        /// order must stay the same while the dialog is open.
        /// </summary>
        private void OnWantedTimeContainerClicked(object sender, EventArgs e)
        {
            var selectedIndex = ViewModel.Restaurant.SupportedTimeModes.IndexOf(ViewModel.CurrentBasket.TimeMode);
            var fragment = RadioDialogFragment.GetInstance(
                GetLanguage("Basket_WantedTimePrompt"),
                selectedIndex,
                ViewModel.Restaurant.SupportedTimeModes.Select(mode => mode.GetFriendlyDescription(ViewModel.Language, ViewModel.Restaurant)).ToList());
            fragment.SetTargetFragment(this, REQUEST_CODE_WANTED_TIME_DIALOG);
            fragment.Show(FragmentManager, "wantedTimeDlg");
        }

        /// <summary>
        /// Same pattern as the wanted-time chooser, but over SupportedDeliveryModes. The instance
        /// is stored in a field for later dismissal.
        /// </summary>
        private void OnDeliveryModeContainerClicked(object sender, EventArgs e)
        {
            var selectedIndex = ViewModel.SupportedDeliveryModes.IndexOf(ViewModel.CurrentBasket.DeliveryMode);
            _deliveryModeDialog = RadioDialogFragment.GetInstance(GetLanguage("Basket_PickupTypePrompt"), selectedIndex, ViewModel.SupportedDeliveryModes.Select(mode => mode.GetFriendlyDescription(ViewModel.Restaurant)).ToList());
            _deliveryModeDialog.SetTargetFragment(this, REQUEST_CODE_DELIVERY_MODE);
            _deliveryModeDialog.Show(FragmentManager, "wantedTimeDlg");
        }

        private void OnWantedTimeContainerAdvanceClicked(object sender, EventArgs e)
        {
            ShowWantedTimePickerDialog();
        }

        /// <summary>
        /// Wires row clicks from restaurant data that exists only after loading. If AdvancedOrder
        /// is the only time mode, the row opens the picker directly. Any other single mode makes
        /// the row not clickable. Several modes open the radio chooser. The delivery row is
        /// clickable only when more than one mode is supported.
        /// </summary>
        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            Title = GetLanguage("Basket_Title");
            // The header shows a transfer action only when the restaurant supports basket
            // transfers; otherwise the text is null.
            _vendorInfo.ActionText = (ViewModel.Restaurant.SupportsBasketTransfers) ? GetLanguage("Basket_TransferAction") : null;

            if (ViewModel.Restaurant.SupportedTimeModes.Count == 1)
            {
                if (ViewModel.Restaurant.SupportedTimeModes.Single() == TimeMode.AdvancedOrder)
                {
                    _wantedTimeContainer.Click += OnWantedTimeContainerAdvanceClicked;
                }
                else
                {
                    _wantedTimeContainer.Clickable = false;
                }
            }
            else
            {
                _wantedTimeContainer.Click += OnWantedTimeContainerClicked;
            }

            if (ViewModel.SupportedDeliveryModes.Count == 1)
            {
                _deliveryModeContainer.Clickable = false;
            }
            else
            {
                _deliveryModeContainer.Click += OnDeliveryModeContainerClicked;
            }

            UpdateUIFromBasket();
            UpdateRewardsUI();

            // Subscribes after the first draw. OnDestroyView removes the subscription.
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Both wanted-time handlers are removed because OnLoadingComplete attaches at most one of
        /// them. CleanHandlers runs while _productList still holds its rows, so their handlers can
        /// be found by position.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;

            _checkInTutorial.Click -= ClickCheckInTutorial;
            _dispatchDeliveryChargeDescription.Click -= ClickDispatchDeliveryChargeDescription;
            _wantedTimeContainer.Click -= OnWantedTimeContainerClicked;
            _wantedTimeContainer.Click -= OnWantedTimeContainerAdvanceClicked;
            _deliveryModeContainer.Click -= OnDeliveryModeContainerClicked;
            _couponInfo.Click -= OnCouponInfoClicked;
            CleanHandlers();
        }

        /// <summary>
        /// Ignores changes while CurrentBasket is null. A basket change redraws rows and rewards,
        /// while a loyalty scheme change redraws only rewards.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "CurrentBasket" && ViewModel.CurrentBasket != null)
            {
                UpdateUIFromBasket();
                UpdateRewardsUI();
            }

            if (args.PropertyName == "LoyaltyScheme" && ViewModel.CurrentBasket != null)
            {
                UpdateRewardsUI();
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as: loyalty is supported with a scheme
        /// and a user and no offers inbox, OR an offers inbox exists and the basket has applied
        /// rewards. For example, with an offers inbox and no applied rewards the container is
        /// hidden.
        /// </summary>
        private void UpdateRewardsUI()
        {

            if (ViewModel.Restaurant != null && ViewModel.Restaurant.SupportsLoyalty &&
                ViewModel.LoyaltyScheme != null && ViewModel.CurrentUser != null &&
                !ViewModel.Configuration.SupportsOffersInbox ||
                (ViewModel.Configuration.SupportsOffersInbox && ViewModel.CurrentBasket.AppliedRewards.Any()))
            {
                _rewardsContainer.Visibility = ViewStates.Visible;
                // The applied-rewards text view is looked up each time the container is shown, not
                // in OnViewCreated.
                _textAppliedRewards = View.FindViewById<TextView>(Resource.Id.TextAppliedRewards);
                _textAppliedRewards.Text = GetAppliedRewardsDescriptions();
            }
            else if (_rewardsContainer.Visibility == ViewStates.Visible)
            {
                _rewardsContainer.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Joins reward labels with ", ", so "Free drink" and "10% off" become "Free drink, 10%
        /// off". With no rewards the result is an empty string.
        /// </summary>
        private string GetAppliedRewardsDescriptions()
        {
            var appliedRewards = new List<string>();

            foreach (var reward in ViewModel.CurrentBasket.AppliedRewards)
            {
                appliedRewards.Add(reward.Label);
            }
            return string.Join(", ", appliedRewards);
        }

        /// <summary>
        /// Walks the current rows by position and detaches the handlers stored under each index.
        /// Removing the entries is required because Dictionary.Add in UpdateUIFromBasket throws on
        /// a duplicate key. Rows without a click entry, as in non-online orders, are skipped for
        /// that handler.
        /// </summary>
        private void CleanHandlers()
        {
            for (int i = 0; i < _productList.ChildCount; i++)
            {
                var view = _productList.GetChildAt(i);
                if (_clickHandlers.ContainsKey(i))
                {
                    view.Click -= _clickHandlers[i];
                    _clickHandlers.Remove(i);
                }
                if (_longClickHandlers.ContainsKey(i))
                {
                    view.LongClick -= _longClickHandlers[i];
                    _longClickHandlers.Remove(i);
                }
            }
        }

        /// <summary>
        /// Returns early until the views exist and loading has finished. OnLoadingComplete calls
        /// this again once both hold.
        /// </summary>
        private void UpdateUIFromBasket()
        {
            //Conditional to avoid Null Reference Exception.
            if (_wantedTimeContainer == null || _deliveryModeContainer == null || _productList == null || ViewModel.IsLoading)
            {
                return;
            }
            _wantedTimeDescription.Text = ViewModel.CurrentBasket.GetFriendlyTimeDescription(ViewModel.Language, ViewModel.Restaurant);
            _deliveryModeDescription.Text = ViewModel.CurrentBasket.DeliveryMode.GetFriendlyDescription(ViewModel.Restaurant);

            // The address row appears only when the current delivery mode needs an address, and
            // shows a prompt text while none is set.
            _deliveryAddressContainer.Visibility = ViewModel.CurrentDeliveryModeRequiresAddress ? ViewStates.Visible : ViewStates.Gone;
            _deliveryAddressDescription.Text = ViewModel.CurrentBasket.DeliveryAddress == null ? GetLanguage("Basket_SelectAddress") : ViewModel.CurrentBasket.DeliveryAddress.StreetAddress;

            // Handlers must be detached before RemoveAllViews, because CleanHandlers reaches the
            // views through _productList's children.
            CleanHandlers();
            _productList.RemoveAllViews();

            // Rows are added in basket order, so productCounter equals each row's child index and
            // serves as its dictionary key.
            var productCounter = 0;
            foreach (var prod in ViewModel.CurrentBasket.Products)
            {
                // The product captured by both row handlers.
                var product = prod;
                var clickHandler = new EventHandler((s, e) =>
                    {
                        ViewModel.EditProductCommand.Execute(product);
                    });
                var view = this.BindingInflate(Resource.Layout.Checkout_Basket_Item, null);
                // Only online baskets allow editing a product by tap. Long-press removal is
                // attached in both cases.
                if (ViewModel.CurrentBasket.Mode == OrderMode.Online)
                {
                    view.Click += clickHandler;
                    _clickHandlers.Add(productCounter, clickHandler);
                }
                else
                    view.Clickable = false;

                var longClickHandler = new EventHandler<View.LongClickEventArgs>(
                    (sender, e) =>
                    {
                        // The product id travels as the dialog's user data and returns under
                        // ConfirmDialogFragment.ResultUserData, where OnRemoveItemDialogFinished
                        // reads it back.
                        var fragment = ConfirmDialogFragment.GetInstance(GetLanguage("Basket_RemoveProductPrompt", product.Name),
                            GetLanguage("Basket_DialogRemovePrompt"),
                            GetLanguage("Basket_DialogCancelPrompt"),
                            null,
                            new Java.Lang.Long(product.Id));
                        fragment.SetTargetFragment(this, REQUEST_CODE_REMOVE_ITEM);
                        fragment.Show(FragmentManager, "removeItemDlg");

                    });
                view.LongClick += longClickHandler;
                _longClickHandlers.Add(productCounter, longClickHandler);

                view.FindViewById<TextView>(Resource.Id.TextViewDescription).Text = (string)_productDescriptionConverter.Convert(prod, null, null, null);
                view.FindViewById<TextView>(Resource.Id.TextViewProductName).Text = (string)_productNameConverter.Convert(prod, null, null, null);
                // The Tag holds the product id so that cancelling a removal can refocus this exact
                // row.
                view.Tag = product.Id;
                view.SetAccessibilityDelegate(new ViewAccessibilityDelegate(typeDecorator: new ButtonTypeDecorator()));

                _productList.AddView(view);

                productCounter++;
            }
        }

        /// <summary>
        /// Same flow as the dispatch description: a single-button, non-cancelable dialog whose
        /// result refocuses the icon.
        /// </summary>
        private void ClickCheckInTutorial(object sender, EventArgs e)
        {
            var fragment = ConfirmDialogFragment.GetInstanceWithTitle(ViewModel.Restaurant.GetAboutManualFire(ViewModel.Language), GetLanguage("ManualFire_Tutorial"), "Ok", null);
            fragment.Cancelable = false;
            fragment.SetTargetFragment(this, RequestCodeShowManualFireTutorial);
            fragment.Show(FragmentManager, "checkInTutorial");
        }

        /// <summary>
        /// Opens the picker at the basket's TimeWanted, or at EarliestReadyTime when no time is
        /// set. DateTime.Now and LocalAdvanceOrderTimeMaximum are passed as the other two
        /// arguments.
        /// </summary>
        private void ShowWantedTimePickerDialog()
        {
            var dialogTitle = GetLanguage("Basket_WantedTimePrompt");
            var fragment = WantedTimePickerDialogFragment.GetInstance(
                dialogTitle,
                ViewModel.CurrentBasket.TimeWanted ?? ViewModel.CurrentBasket.EarliestReadyTime,
                DateTime.Now,
                ViewModel.LocalAdvanceOrderTimeMaximum);
            fragment.SetTargetFragment(this, REQUEST_CODE_WANTED_TIME_PICKER_DIALOG);
            fragment.Show(FragmentManager, "wantedTimePickerDlg");
        }

        /// <summary>
        /// Routes each dialog result by request code and ignores unknown codes. The two info
        /// dialogs only restore focus to their icons.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            switch (requestCode)
            {
                case REQUEST_CODE_REDEEM_DIALOG:
                    OnRedeemDialogRequestFinished(resultCode, data);
                    break;

                case REQUEST_CODE_REMOVE_COUPON_DIALOG:
                    OnRemoveCouponDialogFinished(resultCode);
                    break;

                case REQUEST_CODE_WANTED_TIME_DIALOG:
                    OnWantedTimeDialogFinished(resultCode, data);
                    break;

                case REQUEST_CODE_WANTED_TIME_PICKER_DIALOG:
                        OnWantedTimePickerDialogFinished(resultCode, data);
                    break;

                case REQUEST_CODE_REMOVE_ITEM:
                        OnRemoveItemDialogFinished(resultCode, data);
                    break;

                case REQUEST_CODE_DELIVERY_MODE:
                        OnDeliveryModeDialogFinished(resultCode, data);
                    break;

                case REQUEST_CODE_REDEEM_WHEN_OFFER_PRESENT_DIALOG:
                        OnRedeemWhenOfferPresentDialogFinished(resultCode);
                    break;
                case RequestCodeShowManualFireTutorial:
                    _checkInTutorial?.DoubleSetAdaFocus();
                    break;
                case RequestCodeShowDispatchDescription:
                    _dispatchDeliveryChargeDescription?.DoubleSetAdaFocus();
                    break;
            }
        }

        /// <summary>
        /// On cancel, focus returns to the coupon row. An OK with an empty code does nothing
        /// further.
        /// </summary>
        private void OnRedeemDialogRequestFinished(int resultCode, Intent data)
        {
            if (resultCode != (int)DialogButton.Ok)
            {
                OnCouponActionFinished(0);
                return;
            }
            var couponCode = data.GetStringExtra("result");
            if (!string.IsNullOrEmpty(couponCode))
            {
                ViewModel?.ApplyCouponCommand.Execute(couponCode);
            }
        }

        private void OnRemoveCouponDialogFinished(int resultCode)
        {
            if (resultCode != (int)DialogButton.Ok)
            {
                OnCouponActionFinished(0);
                return;
            }

            ViewModel?.RemoveCouponCommand.Execute();
        }

        private void OnWantedTimeDialogFinished(int resultCode, Intent data)
        {
            if (resultCode != (int)DialogButton.Ok)
            {
                OnWantedTimeActionFinished(0);
                return;
            }

            // A missing "selectedIndex" extra defaults to 0, the first supported mode.
            // AdvancedOrder opens the picker rather than running a command, so its command runs
            // later from the picker's result.
            var selectedTimeMode = ViewModel?.Restaurant?.SupportedTimeModes[data.GetIntExtra("selectedIndex", 0)];
            switch (selectedTimeMode)
            {
                case TimeMode.Asap:
                    ViewModel?.SetWantedAsapCommand.Execute();
                    break;
                case TimeMode.AdvancedOrder:
                    ShowWantedTimePickerDialog();
                    break;
                case TimeMode.ManualFire:
                    ViewModel?.SetWantedManualFireCommand.Execute();
                    break;
            }
        }

        private void OnWantedTimePickerDialogFinished(int resultCode, Intent data)
        {
            if (resultCode != (int)DialogButton.Ok)
            {
                OnWantedTimeActionFinished(0);
                return;
            }

            // Builds a local DateTime from the picker's separate date and time extras, with
            // seconds set to 0.
            var datetime = new DateTime(data.GetIntExtra("year", 0), data.GetIntExtra("month", 0), data.GetIntExtra("day", 0), data.GetIntExtra("hour", 0), data.GetIntExtra("minute", 0), 0);
            ViewModel?.SetWantedTimeCommand.Execute(datetime);
        }

        private void OnRemoveItemDialogFinished(int resultCode, Intent data)
        {
            // The id is read before the result is checked so both branches can use it. On OK, the
            // basket product with that id is removed, and Single expects exactly one match. On
            // cancel, focus returns to that product's row.
            var productId = (long)(Object)data.GetSerializableExtra(ConfirmDialogFragment.ResultUserData);
            if (resultCode == (int)DialogButton.Ok)
            {
                ViewModel?.RemoveProductCommand.Execute(ViewModel.CurrentBasket?.Products?.Where(prod => prod.Id == productId)?.Single());
            }
            else
            {
                OnRemoveProductActionFinished(productId);
            }
        }

        /// <summary>
        /// Dismisses the stored dialog and treats a null Intent as a cancel. Delivery and Dispatch
        /// open an address list instead of setting the mode at once. The other listed modes are set
        /// directly, and unmatched values do nothing.
        /// </summary>
        private void OnDeliveryModeDialogFinished(int resultCode, Intent data)
        {
            _deliveryModeDialog?.Dismiss();

            if (data is null)
            {
                OnDeliveryModeActionFinished(0);
                return;
            }

            var deliveryMode = ViewModel?.SupportedDeliveryModes[data.GetIntExtra("selectedIndex", 0)];
            switch (deliveryMode)
            {
                case DeliveryMode.Pickup:
                    ViewModel?.SetPickupCommand.Execute();
                    break;
                case DeliveryMode.Delivery:
                    ViewModel?.ListDeliveryAddressesCommand.Execute();
                    break;
                case DeliveryMode.Curbside:
                    ViewModel?.SetCurbsideCommand.Execute();
                    break;
                case DeliveryMode.Dispatch:
                    ViewModel?.ListDispatchAddressesCommand.Execute();
                    break;
                case DeliveryMode.DriveThru:
                    ViewModel?.SetDriveThruCommand.Execute();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// An OK on the redemption warning continues to code entry; any other result returns focus
        /// to the coupon row.
        /// </summary>
        private void OnRedeemWhenOfferPresentDialogFinished(int resultCode)
        {
            if (resultCode != (int)DialogButton.Ok)
            {
                OnCouponActionFinished(0);
                return;
            }
            DisplayEnterCouponDialog();
        }

        /// <summary>
        /// Typed access to the base view model. The cast throws if the base holds any other type.
        /// </summary>
        BasketViewModel ViewModel => (BasketViewModel)base.ViewModel;
    }
}
