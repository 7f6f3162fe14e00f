/*
 * Sets up an order for a restaurant before its menu opens. The user picks a handoff mode, a time
 * mode with an optional date and time, and, for delivery modes, a saved or typed address. Init
 * takes the restaurant id and order mode. LoadAsync then loads the restaurant, picks a starting
 * mode, and loads saved addresses for a signed-in user. ContinueAsync validates the address,
 * reuses or creates the basket, sends mode, address and time to the server, stores the restaurant
 * and basket in the state manager, and opens the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Extensions;
using AppCore.Services;
using AppCore.ViewModels.Adapters.Checkout;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Setting up an order before the menu: handoff mode, time wanted, and a saved or new delivery address.
    /// </summary>
    public class OrderSetupViewModel : ViewModelBase
    {
        private long _restaurantId;
        private OrderMode _mode;
        /// <summary>
        /// The restaurant being set up; both description properties return null until it is loaded.
        /// </summary>
        private Restaurant _vendor;
        private DeliveryMode _deliveryMode = DeliveryMode.Pickup;
        private TimeMode _timeMode = TimeMode.Asap;
        private DateTime? _timeWanted;
        private DeliveryAddressViewType _addressViewType = DeliveryAddressViewType.HomeView;
        /// <summary>
        /// Stays empty for a guest, since addresses are loaded only for a signed-in user.
        /// </summary>
        private IList<SelectableObject<DeliveryAddress>> _savedAddresses = new List<SelectableObject<DeliveryAddress>>();
        private string _streetAddress;
        private string _city;
        private string _zipCode;

        public OrderSetupViewModel()
        {
            SetTimeWantedCommand = CreateCommand(ChooseTimeAsync);
            SetDeliveryModeCommand = CreateCommand(ChooseDeliveryModeAsync);
            ManualFireTutorialCommand = CreateSyncCommand(() => ShowMessage(GetText("ManualFire_Tutorial")));
            DeleteDeliveryAddressCommand = CreateCommand<SelectableObject<DeliveryAddress>>(DeleteAddressAsync);
            SetDeliveryAddressViewTypeCommand = CreateSyncCommand<DeliveryAddressViewType>(type => AddressViewType = type);
            SetSavedDeliveryAddressCommand = CreateSyncCommand<SelectableObject<DeliveryAddress>>(SelectAddress);
            ContinueCommand = CreateCommand(ContinueAsync);
        }

        public Restaurant Vendor
        {
            get { return _vendor; }
            private set { SetProperty(ref _vendor, value); }
        }

        public DeliveryMode DeliveryMode
        {
            get { return _deliveryMode; }
            private set
            {
                if (SetProperty(ref _deliveryMode, value))
                {
                    // These three properties derive from the mode, so every change notifies them
                    // too.
                    RaisePropertiesChanged(nameof(RequiresAddress), nameof(DeliveryModeDescription),
                        nameof(IsSavedAddressesVisible));
                }
            }
        }

        public string DeliveryModeDescription => Vendor == null ? null : DeliveryMode.GetFriendlyDescription(Language, Vendor);

        /// <summary>
        /// An advanced order with a chosen time shows that day and time. Every other case shows the
        /// time mode's own description for this restaurant.
        /// </summary>
        public string TimeWantedDescription => Vendor == null
            ? null
            : TimeMode == TimeMode.AdvancedOrder && TimeWanted.HasValue
                ? DisplayExtensions.FormatDay(TimeWanted.Value) + " " + DisplayExtensions.FormatTime(TimeWanted.Value)
                : TimeMode.GetFriendlyDescription(Language, Vendor);

        public bool IsManualFire => TimeMode == TimeMode.ManualFire;
        /// <summary>
        /// The saved list shows only when the mode needs an address and the saved-address tab is
        /// selected.
        /// </summary>
        public bool IsSavedAddressesVisible => RequiresAddress && AddressViewType == DeliveryAddressViewType.HomeView;
        /// <summary>
        /// Delivery and Dispatch are the modes that need an address.
        /// </summary>
        public bool RequiresAddress => DeliveryMode == DeliveryMode.Delivery || DeliveryMode == DeliveryMode.Dispatch;

        public TimeMode TimeMode
        {
            get { return _timeMode; }
            private set
            {
                if (SetProperty(ref _timeMode, value))
                {
                    RaisePropertiesChanged(nameof(TimeWantedDescription), nameof(IsManualFire));
                }
            }
        }

        public DateTime? TimeWanted
        {
            get { return _timeWanted; }
            private set
            {
                if (SetProperty(ref _timeWanted, value))
                {
                    RaisePropertyChanged(nameof(TimeWantedDescription));
                }
            }
        }

        public DeliveryAddressViewType AddressViewType
        {
            get { return _addressViewType; }
            private set
            {
                if (SetProperty(ref _addressViewType, value))
                {
                    RaisePropertyChanged(nameof(IsSavedAddressesVisible));
                }
            }
        }

        public IList<SelectableObject<DeliveryAddress>> SavedAddresses
        {
            get { return _savedAddresses; }
            private set
            {
                if (SetProperty(ref _savedAddresses, value))
                {
                    RaisePropertyChanged(nameof(HasSavedAddresses));
                }
            }
        }

        public bool HasSavedAddresses => SavedAddresses.Count > 0;
        public string StreetAddress
        {
            get { return _streetAddress; }
            set { SetProperty(ref _streetAddress, value); }
        }
        public string City
        {
            get { return _city; }
            set { SetProperty(ref _city, value); }
        }
        public string ZipCode
        {
            get { return _zipCode; }
            set { SetProperty(ref _zipCode, value); }
        }
        public IMvxCommand SetTimeWantedCommand { get; }
        public IMvxCommand SetDeliveryModeCommand { get; }
        public IMvxCommand ManualFireTutorialCommand { get; }
        public IMvxCommand DeleteDeliveryAddressCommand { get; }
        public IMvxCommand SetDeliveryAddressViewTypeCommand { get; }
        public IMvxCommand SetSavedDeliveryAddressCommand { get; }
        public IMvxCommand ContinueCommand { get; }

        public void Init(long restaurantId, OrderMode mode = OrderMode.Carryout)
        {
            _restaurantId = restaurantId;
            _mode = mode;
        }

        protected override async Task<bool> LoadAsync()
        {
            Vendor = await ApiClient.GetRestaurantAsync(_restaurantId);
            // Both descriptions depend on Vendor, whose setter doesn't notify them.
            RaisePropertiesChanged(nameof(TimeWantedDescription), nameof(DeliveryModeDescription));
            // Delivery is chosen only when the order mode asked for it and the restaurant supports
            // it. Otherwise the restaurant's first supported mode is used, or the enum's default
            // value if the restaurant lists none.
            DeliveryMode = _mode == OrderMode.Delivery && Vendor.SupportedDeliveryModes.Contains(DeliveryMode.Delivery)
                ? DeliveryMode.Delivery
                : Vendor.SupportedDeliveryModes.FirstOrDefault();
            if (IsUserLoggedIn)
            {
                var addresses = await ApiClient.GetDeliveryAddressesAsync();
                SavedAddresses = addresses.Select(ToSelectable).ToList();
            }

            // With no saved addresses, the tab for entering a new address opens directly.
            AddressViewType = HasSavedAddresses ? DeliveryAddressViewType.HomeView : DeliveryAddressViewType.EnterDeliveryAddress;
            return true;
        }

        private SelectableObject<DeliveryAddress> ToSelectable(DeliveryAddress address)
        {
            var selectable = new SelectableObject<DeliveryAddress>(address, address.IsDefault);
            // Deleting goes through DeleteDeliveryAddressCommand with this same wrapper, so
            // removal from SavedAddresses matches by reference.
            selectable.DeleteCommand = new MvxCommand(() => DeleteDeliveryAddressCommand.Execute(selectable));
            return selectable;
        }

        private async Task<int> ChooseTimeAsync()
        {
            var modes = Vendor.SupportedTimeModes;
            // The current mode's index marks the preselected item. When the chooser returns no
            // index, nothing changes.
            var index = await ChooseAsync(GetText("Basket_WantedTimePrompt"), modes.Select(m => GetText("TimeMode_" + m)).ToList(), modes.IndexOf(TimeMode));
            if (!index.HasValue)
            {
                return CommandSucceeded;
            }

            TimeMode = modes[index.Value];
            if (TimeMode == TimeMode.AdvancedOrder)
            {
                // For an advanced order, the range runs from now to midnight after
                // AdvanceOrderDays days, with a minimum of one day. With 0 days, the limit is the
                // coming midnight. The picker starts at now plus the lead time, for example 30
                // minutes from now.
                TimeWanted = await TryResolve<IDialogInputService>().GetDateTimeAsync(new DateTimeDialogParameters
                {
                    Title = GetText("Basket_WantedTimePrompt"),
                    PositiveButton = GetText("Button_Ok"),
                    NegativeButton = GetText("Button_Cancel"),
                    MinimumDate = DateTime.Now,
                    MaximumDate = DateTime.Now.Date.AddDays(Math.Max(1, Vendor.AdvanceOrderDays)),
                    InitialDate = DateTime.Now.AddMinutes(Vendor.LeadTimeMinutes)
                });
            }

            return CommandSucceeded;
        }

        private async Task<int> ChooseDeliveryModeAsync()
        {
            var modes = Vendor.SupportedDeliveryModes;
            var index = await ChooseAsync(GetText("Basket_PickupTypePrompt"), modes.Select(m => GetText("DeliveryMode_" + m)).ToList(), modes.IndexOf(DeliveryMode));
            if (index.HasValue)
            {
                DeliveryMode = modes[index.Value];
            }

            return CommandSucceeded;
        }

        private async Task<int> DeleteAddressAsync(SelectableObject<DeliveryAddress> address)
        {
            // The index is taken before removal so the returned position can point at a neighbor.
            var index = SavedAddresses.IndexOf(address);
            if (address == null)
            {
                return CommandSucceeded;
            }

            await ApiClient.DeleteDeliveryAddressAsync(address.Item.Id);
            SavedAddresses = SavedAddresses.Where(a => a != address).ToList();
            // Returns the index to show next, clamped to the shortened list. Deleting index 2 of
            // three leaves two and returns 1. Deleting the only address, or one not in the list
            // (index -1), returns 0.
            return Math.Max(0, Math.Min(index, SavedAddresses.Count - 1));
        }

        private void SelectAddress(SelectableObject<DeliveryAddress> address)
        {
            foreach (var saved in SavedAddresses)
            {
                // Selection is exclusive: every other saved address is deselected.
                saved.IsSelected = saved == address;
            }
        }

        private async Task<int> ContinueAsync()
        {
            DeliveryAddress address = null;
            if (RequiresAddress)
            {
                // The saved tab uses the selected saved address, and the entry tab builds one from
                // the typed fields. Either way, street, city and zip must all be non-blank.
                address = AddressViewType == DeliveryAddressViewType.HomeView
                    ? SavedAddresses.FirstOrDefault(a => a.IsSelected)?.Item
                    : new DeliveryAddress { StreetAddress = StreetAddress, City = City, ZipCode = ZipCode };
                if (address == null || string.IsNullOrWhiteSpace(address.StreetAddress) || string.IsNullOrWhiteSpace(address.City) || string.IsNullOrWhiteSpace(address.ZipCode))
                {
                    return Fail("OrderSetup_AddressRequired", CommandFailed);
                }
            }

            var basket = StateManager.CurrentBasket;
            // The current basket is reused only if it belongs to this restaurant; otherwise a new
            // one is created.
            if (basket == null || basket.RestaurantId != _restaurantId)
            {
                basket = await ApiClient.CreateBasketAsync(_restaurantId);
            }

            // Each call returns the updated basket, whose id feeds the next call. The address is
            // sent only for modes that need one.
            basket = await ApiClient.SetDeliveryModeAsync(basket.Id, DeliveryMode);
            if (address != null)
            {
                basket = await ApiClient.SetDeliveryAddressAsync(basket.Id, address);
            }

            // A time is sent only for an advanced order; every other mode passes null.
            basket = await ApiClient.SetTimeWantedAsync(basket.Id, TimeMode, TimeMode == TimeMode.AdvancedOrder ? TimeWanted : null);
            StateManager.CurrentRestaurant = Vendor;
            StateManager.CurrentBasket = basket;
            ShowViewModel<Vendor.VendorMenuViewModel>(new { restaurantId = _restaurantId });
            return CommandSucceeded;
        }
    }
}
