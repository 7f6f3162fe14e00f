/*
 * Android checkout fragments, each built on FragmentBase with a layout id and a title from
 * language lookups. Most of them use AddFocusCommand to link a view-model command with the control
 * that should get accessibility focus after that command runs. PaymentOptionsView stores the
 * position of a long-pressed removable option and confirms the removal through a dialog whose
 * result comes back in OnActivityResult. It restores focus once the list has updated.
 * OrderSetupView keeps its address tabs and the view model's address view type in step.
 * PaymentOptionViewBase keeps a PaymentAmount control and the view model's Amount in sync.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using MvvmCross.Droid.Shared.Attributes;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using AppCore.ViewModels.Checkout;
using AppCore.Annotations;
using Android.Graphics.Drawables;
using AppCoreUI.Droid.Adapters;
using AppCore.ViewModels.Adapters.Checkout;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Platform.Converters;
using AppCore.Converters;
using AppCoreUI.Droid.Converters;
using AppCoreUI.Droid.Controls;
using MvvmCross.Platform;
using AppCore.Extensions;
using AppCore.Helpers;
using AppCore.Data.Entities;
using Microsoft.AppCenter.Analytics;
using OloApiClient.Entities;
using AppCore.ViewModels.Base;

namespace AppCoreUI.Droid.Views.Checkout
{
    [HideBasket]
    public class GuestUserInfoView : FragmentBase
    {
        protected override int LayoutId => Resource.Layout.Checkout_GuestUserInfo;

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Title = GetLanguage("GuestUserInfo_Title");

            // Each tuple pairs a number with a field id (first name, last name, email), and the
            // whole mapping goes to AddFocusCommand along with the continue command.
            AddFocusCommand(new System.Tuple<int, int>[]
            {
                System.Tuple.Create(101, Resource.Id.FirstName),
                System.Tuple.Create(102, Resource.Id.LastName),
                System.Tuple.Create(103, Resource.Id.Email)
            }, ((GuestUserInfoViewModel)ViewModel).ContinueGuestCheckoutCommand);
        }
    }
    [HideBasket]
    public class LoyaltyRewardsView : FragmentBase, HomeView.IBackButtonHandler
    {
        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Title = GetLanguage("LoyaltyRewards_Title");
        }

        /// <summary>
        /// The return value is always true, whatever CancelCommand does.
        /// </summary>
        public bool HandleBackKey()
        {
            ViewModel.CancelCommand.Execute(null);
            return true;
        }

        protected override int LayoutId => Resource.Layout.Checkout_LoyaltyRewards;

        private LoyaltyRewardsViewModel ViewModel => (LoyaltyRewardsViewModel)base.ViewModel;
    }
    [HideBasket]
    public class PaymentOptionsView : FragmentBase
    {
        /// <summary>
        /// Passed as the dialog's target request code, so OnActivityResult can tell the removal
        /// dialog's result from other results.
        /// </summary>
        const int REQUEST_CODE_REMOVE_BILLING_ACCOUNT_DIALOG = 24598;
        /// <summary>
        /// Sentinel for _selectedIndex meaning no removal is waiting for focus to be restored.
        /// </summary>
        const int UnknownIndex = -1;
        ListView _paymentOptions;
        AppCoreUI.Droid.Adapters.OloDataSetObserver _dataObserver;
        /// <summary>
        /// Position of the removable option last long-pressed. It is reset to UnknownIndex as soon
        /// as SetAdaFocusAfterDeleteAction runs.
        /// </summary>
        int _selectedIndex;
        protected override int LayoutId => Resource.Layout.Checkout_PaymentOptions;
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _selectedIndex = UnknownIndex;
            // Both adapter notifications go to the same handler, so either kind of list update
            // after a removal can restore focus.
            _dataObserver = new AppCoreUI.Droid.Adapters.OloDataSetObserver
            {
                OnDataSetChanged = OnDataSetChanged,
                OnDataSetInvalidated = OnDataSetChanged
            };
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Title = Language.GetText("PaymentOptions_Title");
            _paymentOptions = view.FindViewById<ListView>(Resource.Id.ListView);

            AddFocusCommand(Resource.Id.ButtonContainer, ViewModel.ContinueCommand);
            AddFocusCommand(OnDeleteCommandFinished, ViewModel.DeleteBillingAccountCommand);
        }

        public override void OnResume()
        {
            base.OnResume();
            // These subscriptions are paired with the removals in OnPause. The observer is
            // registered on whatever adapter the ListView holds at this point.
            _paymentOptions.ItemLongClick          += OnItemLongClicked;
            _paymentOptions.Adapter.RegisterDataSetObserver(_dataObserver);
        }

        public override void OnPause()
        {
            base.OnPause();
            _paymentOptions.ItemLongClick          -= OnItemLongClicked;
            _paymentOptions.Adapter.UnregisterDataSetObserver(_dataObserver);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            var converter = new StringFormatValueConverter();
            // The remaining balance is formatted with the localized format string only after
            // loading completes, when the view model value is available.
            View.FindViewById<TextView>(Resource.Id.RemainingBalance).Text = converter.Convert(ViewModel.RemainingBalance, null, Language.GetText("PaymentOptions_Format"), null).ToString();
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode == REQUEST_CODE_REMOVE_BILLING_ACCOUNT_DIALOG)
            {
                if (resultCode == (int)Result.Ok)
                {
                    // The dialog returns the position it was given as a Java Integer in its user
                    // data. That position is unboxed to index into PaymentOptions.
                    var selectedIndex = (int)(((Java.Lang.Integer)data.GetSerializableExtra(ConfirmDialogFragment.ResultUserData)));
                    ViewModel.DeleteBillingAccountCommand.Execute(ViewModel.PaymentOptions[selectedIndex]);
                }
                else
                {
                    // On cancel nothing changes, so focus goes straight back to the long-pressed
                    // option, or to the title, using the double-focus variant.
                    SetAdaFocusAfterDeleteAction(true);
                }
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// The parameter is unused and defaults to UnknownIndex. It returns early while the adapter
        /// count still differs from the view model's count, meaning the list has not refreshed yet.
        /// In that case OnDataSetChanged restores focus once the adapter catches up.
        /// </summary>
        void OnDeleteCommandFinished(int ignored = UnknownIndex)
        {
            if (_paymentOptions.Adapter.Count != ViewModel.PaymentOptions.Count || _selectedIndex == UnknownIndex)
            {
                return;
            }

            SetAdaFocusAfterDeleteAction();
        }

        /// <summary>
        /// Adapter changes only move focus while a removal is pending. Other list updates leave
        /// focus alone.
        /// </summary>
        void OnDataSetChanged()
        {
            if (_selectedIndex == UnknownIndex)
            {
                return;
            }

            SetAdaFocusAfterDeleteAction();
        }

        /// <summary>
        /// _selectedIndex is cleared first, so whichever of the delete-finished or data-changed
        /// paths runs first restores focus and the other returns early. A position past the end is
        /// clamped. For example, removing position 2 of 3 options leaves a count of 2, so focus
        /// goes to position 1.
        /// </summary>
        void SetAdaFocusAfterDeleteAction(bool actionCanceled = false)
        {
            int focusPosition = _selectedIndex;
            _selectedIndex = UnknownIndex;
            int count = ViewModel.PaymentOptions.Count;
            if (focusPosition >= count)
            {
                focusPosition = count - 1;
            }

            var view = _paymentOptions.GetViewForPosition(focusPosition);
            if (view != null)
            {
                if (actionCanceled)
                {
                    view.DoubleSetAdaFocus();
                }
                else
                {
                    view.SetAdaFocus();
                }
            }
            else
            {
                // When no row view exists for the position, focus falls back to the title. It is
                // set twice on cancel, matching DoubleSetAdaFocus on the row path.
                SetAdaFocusOnTitle();
                if (actionCanceled)
                {
                    SetAdaFocusOnTitle();
                }
            }
        }

        void OnItemLongClicked(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            IPaymentOption option = ViewModel.PaymentOptions[e.Position];
            // Only saved billing accounts and new gift-card or credit-card entries can be removed.
            // Long-pressing any other option does nothing.
            if (option is PayWithBillingAccountOption || option is PayWithNewGiftCardAccountOption || option is PayWithNewCreditCardAccountOption)
            {
                // The position is stored for a removable option only, and is used later to restore
                // focus.
                _selectedIndex = e.Position;
                String message = Language.GetText("PaymentOptions_Remove_Template", option.Description);
                // The position travels as the dialog's user data so it comes back in the result
                // intent.
                var dlg = ConfirmDialogFragment.GetInstance(
                    message,
                    Language.GetText("PaymentOptions_Remove"),
                    Language.GetText("PaymentOptions_Cancel"),
                    null,
                    new Java.Lang.Integer(e.Position)
                );
                // Setting the target fragment with the request code routes the dialog's result to
                // this fragment's OnActivityResult.
                dlg.SetTargetFragment(this, REQUEST_CODE_REMOVE_BILLING_ACCOUNT_DIALOG);
                dlg.Show(FragmentManager, "removeBillingAccountDlg");
            }
        }

        PaymentOptionsViewModel ViewModel => (PaymentOptionsViewModel)base.ViewModel;
    }
    [HideBasket]
    public class OrderSetupView : FragmentBase, ILayoutMapper
    {
        /// <summary>
        /// Fixed delay in milliseconds for delivery-mode focus, used here instead of
        /// NativeAdaFocusDelayMilliseconds.
        /// </summary>
        const int DeliveryModeFocusDelay = 2000;

        /// <summary>
        /// Tab positions in the layout. The saved-addresses tab corresponds to
        /// DeliveryAddressViewType.HomeView and the new-address tab to EnterDeliveryAddress.
        /// </summary>
        const int SavedAddressesTabIndex = 0;
        const int NewAddressTabIndex = 1;
        TabLayout _tabs;
        MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView _recyclerView;
        SimpleRecyclerAdapter _adapter;

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            LinearLayout wantedTimeContainer   = view.FindViewById<LinearLayout>(Resource.Id.WantedTimeContainer);
            LinearLayout deliveryModeContainer = view.FindViewById<LinearLayout>(Resource.Id.DeliveryModeContainer);
            ImageView checkInTutorial          = view.FindViewById<ImageView>(Resource.Id.checkin_tutorial);
            // Gives the tutorial image the vendor's about-manual-fire text as its content
            // description, so screen readers have something to announce.
            checkInTutorial.ContentDescription = ViewModel.Vendor.GetAboutManualFire(ViewModel.Language);

            _tabs = view.FindViewById<TabLayout>(Resource.Id.DeliveryTabs);
            // Detached again in OnDestroyView together with the adapter click handler.
            _tabs.TabSelected += OnTabSelected;
            _tabs.GetTabAt(SavedAddressesTabIndex).SetText(GetLanguage("OrderSetup_SavedAddressesTab"));
            _tabs.GetTabAt(NewAddressTabIndex).SetText(GetLanguage("OrderSetup_NewAddressTab"));

            // The fragment passes itself as the ILayoutMapper, so LayoutForPosition decides the
            // item layout for the adapter.
            _adapter = new SimpleRecyclerAdapter((MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext, this);
            _adapter.OnViewClicked += OnAdapterViewClicked;

            _recyclerView = view.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.SavedAddressRecycler);
            _recyclerView.Adapter = _adapter;
            _recyclerView.AddItemDecoration(new Decorators.DividerItemDecoration(Activity));

            // Each of these three lambdas ignores the command's result and focuses a fixed
            // container after a delay.
            AddFocusCommand(_ =>
            {
                wantedTimeContainer.SetAdaFocus(NativeAdaFocusDelayMilliseconds);
            }, ViewModel.SetTimeWantedCommand);

            AddFocusCommand(_ =>
            {
                deliveryModeContainer.SetAdaFocus(DeliveryModeFocusDelay);
            }, ViewModel.SetDeliveryModeCommand);

            AddFocusCommand(_ =>
            {
                checkInTutorial.SetAdaFocus(NativeAdaFocusDelayMilliseconds);
            }, ViewModel.ManualFireTutorialCommand);

            AddFocusCommand(OnDeleteAddressCommandFinished, ViewModel.DeleteDeliveryAddressCommand);
           
            AddFocusCommand(Resource.Id.ButtonContainer,
                ViewModel.ContinueCommand);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            Title = GetLanguage("OrderSetup_Title");
            // Selecting the tab that matches the view model's mode keeps the tabs in step. If this
            // changes the selected tab, OnTabSelected fires and sends the same mode back through
            // SetDeliveryAddressViewTypeCommand.
            int newSelectedIndex = ViewModel.AddressViewType == DeliveryAddressViewType.HomeView ? SavedAddressesTabIndex : NewAddressTabIndex;
            _tabs.GetTabAt(newSelectedIndex).Select();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _tabs.TabSelected -= OnTabSelected;
            _adapter.OnViewClicked -= OnAdapterViewClicked;
        }

        protected override int LayoutId => Resource.Layout.Checkout_OrderSetup;

        OrderSetupViewModel ViewModel => (OrderSetupViewModel)base.ViewModel;

        /// <summary>
        /// Focuses whatever item now sits at the deleted position. Nothing is focused when no saved
        /// addresses remain, or when no view holder is laid out at that position.
        /// </summary>
        void OnDeleteAddressCommandFinished(int position)
        {
            if (!ViewModel.HasSavedAddresses)
            {
                return;
            }

            var holder = _recyclerView.FindViewHolderForAdapterPosition(position);
            holder?.ItemView.SetAdaFocus(1000);
        }

        /// <summary>
        /// Positions other than the two known tabs are ignored.
        /// </summary>
        void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            int tabIndex = e.Tab.Position;
            if (tabIndex != SavedAddressesTabIndex && tabIndex != NewAddressTabIndex)
            {
                return;
            }

            DeliveryAddressViewType mode = tabIndex == SavedAddressesTabIndex ? DeliveryAddressViewType.HomeView : DeliveryAddressViewType.EnterDeliveryAddress;
            ViewModel.SetDeliveryAddressViewTypeCommand.Execute(mode);
        }

        /// <summary>
        /// Every saved-address row uses the same item layout, whatever its position.
        /// </summary>
        public int LayoutForPosition(int position)
        {
            return Resource.Layout.Checkout_OrderSetup_DeliveryAddressItem;
        }

        /// <summary>
        /// Clicks whose data is not a SelectableObject&lt;DeliveryAddress&gt; are ignored.
        /// </summary>
        void OnAdapterViewClicked(object sender, SimpleRecyclerAdapter.RecyclerViewEventArgs e)
        {
            if (e.Data is SelectableObject<DeliveryAddress> address)
            {
                ViewModel.SetSavedDeliveryAddressCommand.Execute(address);
            }
        }
    }
    [HideBasket]
    public class OrderPlacedView : OrderDisplayViewBase
    {
        const int RequestLocationPermissionId = 100;

        protected override int LayoutId => Resource.Layout.Checkout_OrderPlaced;

        OrderPlacedViewModel ViewModel => base.ViewModel as OrderPlacedViewModel;

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            Title = GetLanguage("OrderPlaced_Title");
            // Once loading is done and the title is set, the view model is asked to show its
            // location permission prompt.
            ViewModel.DisplayLocationPermissionPromptCommand.Execute(null);
        }
    }
    [HideBasket]
    public class BasketCustomFieldsView : FragmentBase
    {
        private ViewGroup _customFieldsContainer;
        protected override int LayoutId => Resource.Layout.Checkout_BasketCustomFields;

        BasketCustomFieldsViewModel ViewModel => base.ViewModel as BasketCustomFieldsViewModel;

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _customFieldsContainer = view.FindViewById<ViewGroup>(Resource.Id.CustomFieldsContainer);

            AddFocusCommand(OnContinueCommandFinished, ViewModel.ContinueCommand);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            Title = GetLanguage("BasketCustomFields_Title");
        }

        /// <summary>
        /// errorIndex is used as a child index in the custom fields container. If no child or
        /// EditText is found there, focus moves to the button container instead. The soft keyboard
        /// is shown only when touch exploration is off.
        /// </summary>
        private void OnContinueCommandFinished(int errorIndex)
        {
            EditText editTextError = _customFieldsContainer?.GetChildAt(errorIndex)?.FindViewById<EditText>(Resource.Id.CustomField);
            if (editTextError != null)
            {
                editTextError.RequestFocus();
                if (!ViewModel.AccessibilityManager.IsTouchExploreEnabled)
                {
                    editTextError.ShowSoftInput();
                }
                return;
            }
            View?.FindViewById(Resource.Id.ButtonContainer)?.SetAdaFocus();
        }
    }
    [HideBasket]
    public class UpsellView : FragmentBase
    {
        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            Title = GetLanguage("Upsell_Title");
            AddFocusCommand(Resource.Id.ButtonContainer, ((UpsellViewModel)ViewModel).ContinueCheckoutCommand);
        }

        protected override int LayoutId => Resource.Layout.Checkout_Upsell;
    }
    public class ManualFireHandoffChoicesView : FragmentBase
    {
        protected override int LayoutId => Resource.Layout.Checkout_ManualFireHandoffChoices;
        /// <summary>
        /// Replaces the base class's initial accessibility focus delay with 750 ms.
        /// </summary>
        protected override int InitialAdaFocusDelay => 750;

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Title = ((ManualFireHandoffChoicesViewModel)ViewModel).Language.GetText("ManualFire_HandoffTitle");
        }
    }
    public class ManualFireCustomFieldsView : FragmentBase
    {
        private ViewGroup _customFieldsContainer;

        protected override int LayoutId => Resource.Layout.Checkout_ManualFireCustomFields;

        ManualFireCustomFieldsViewModel ViewModel => base.ViewModel as ManualFireCustomFieldsViewModel;

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _customFieldsContainer = view.FindViewById<ViewGroup>(Resource.Id.CustomFieldsContainer);

            AddFocusCommand(OnContinueCommandFinished, ViewModel.ContinueCommand);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            // The title comes from the selected mode's label rather than a language key.
            Title = ViewModel.Mode.Label;
        }

        /// <summary>
        /// Same logic as in BasketCustomFieldsView: focus the EditText in the child at errorIndex,
        /// else the button container.
        /// </summary>
        private void OnContinueCommandFinished(int errorIndex)
        {
            EditText editTextError = _customFieldsContainer?.GetChildAt(errorIndex)?.FindViewById<EditText>(Resource.Id.CustomField);
            if (editTextError != null)
            {
                editTextError.RequestFocus();
                if (!ViewModel.AccessibilityManager.IsTouchExploreEnabled)
                {
                    editTextError.ShowSoftInput();
                }
                return;
            }

            View?.FindViewById(Resource.Id.ButtonContainer)?.SetAdaFocus();
        }
    }

    /// <summary>
    /// Subclasses only supply LayoutId. Their layout must contain a PaymentAmount with id Payment
    /// and a TextView with id CallToAction, or OnViewCreated throws.
    /// </summary>
    [HideBasket]
    public abstract class PaymentOptionViewBase : FragmentBase
    {
        private PaymentAmount _payment;
        private TextView _callToAction;

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Title = Language.GetText("PaymentOptions_Checkout");

            _payment = view.FindViewById<PaymentAmount>(Resource.Id.Payment);
            if (_payment == null)
            {
                throw new Exception("This view needs to have a PaymentAmount instance with an id of @id/Payment");
            }

            _callToAction = view.FindViewById<TextView>(Resource.Id.CallToAction);
            if (_callToAction == null)
            {
                throw new Exception("This view needs to have a clickable TextView with an id of @id/CallToAction");
            }
        }

        /// <summary>
        /// The handlers are attached in OnLoadingComplete. Removing a handler that was never added
        /// has no effect in C#, so this is fine even if loading never completed.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _callToAction.Click -= onCallToActionClicked;
            _payment.AmountChanged -= onPaymentChanged;
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            // Formatting with F2 and parsing back fixes the value to two decimal places, so 12.3
            // becomes 12.30. Both steps use the current culture, so the round trip stays
            // consistent.
            _payment.Amount = decimal.Parse(ViewModel.Amount.ToString("F2"));
            // The handlers are attached only after the initial Amount is set.
            _callToAction.Click += onCallToActionClicked;
            _payment.AmountChanged += onPaymentChanged;
            AddFocusCommand(SetFocus, ViewModel.AddPaymentCommand);
        }

        /// <summary>
        /// Both amount-related focus codes move focus to the PaymentAmount control. Any other code
        /// does nothing here, and subclasses may override this to handle more codes.
        /// </summary>
        protected virtual void SetFocus(int focusId)
        {
            switch (focusId)
            {
                case PaymentOptionViewModelBase.FocusControl_Amount:
                    _payment.RequestFocus();
                    return;
                case PaymentOptionViewModelBase.FocusControl_AmountExceedsBalance:
                    _payment.RequestFocus();
                    return;
            }
        }

        private void onPaymentChanged(object sender, System.EventArgs e)
        {
            // Every change to the control's amount is copied into the view model.
            ViewModel.Amount = _payment.Amount;
        }

        private void onCallToActionClicked(object sender, System.EventArgs e)
        {
            // The latest control amount is copied again right before the command runs, so the
            // command always sees the value currently on screen.
            ViewModel.Amount = _payment.Amount;
            ViewModel.AddPaymentCommand.Execute(null);
        }

        private PaymentOptionViewModelBase ViewModel => (PaymentOptionViewModelBase)base.ViewModel;
    }

    /// <summary>
    /// Pay-in-store needs only its own layout. All amount and call-to-action handling comes from
    /// PaymentOptionViewBase.
    /// </summary>
    public class PayWithPayInStoreView : PaymentOptionViewBase
    {
        protected override int LayoutId => Resource.Layout.Checkout_PayWithPayInStore;
    }
}
