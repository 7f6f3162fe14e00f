/*
 * Edits the current basket held by the state manager and starts checkout from it. LoadAsync
 * refetches the basket and loads its restaurant when the stored one differs. It then loads the
 * rewards. Each edit command sends one API call and stores the returned basket in the state
 * manager. OnStateChanged handles StateChangedMessage for the basket, restaurant and user, raising
 * the derived properties or reloading rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Messaging.Messages;
using AppCore.Services;
using AppCore.ViewModels.User;
using AppCore.ViewModels.Vendor;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>The basket: items, totals, handoff mode, time wanted, delivery address, coupon, rewards, and the way into
    /// checkout.</summary>
    public class BasketViewModel : CheckoutViewModelBase
    {
        /// <summary>
        /// Null when rewards do not apply or failed to load.
        /// </summary>
        private IList<LoyaltyReward> _loyaltyScheme;

        public BasketViewModel()
        {
            SetPickupCommand = CreateCommand(() => SetDeliveryModeAsync(DeliveryMode.Pickup));
            SetCurbsideCommand = CreateCommand(() => SetDeliveryModeAsync(DeliveryMode.Curbside));
            SetDriveThruCommand = CreateCommand(() => SetDeliveryModeAsync(DeliveryMode.DriveThru));
            SetDeliveryCommand = CreateCommand(() => SetDeliveryModeAsync(DeliveryMode.Delivery));
            SetDispatchCommand = CreateCommand(() => SetDeliveryModeAsync(DeliveryMode.Dispatch));
            ListDeliveryAddressesCommand = CreateSyncCommand(() => ListAddresses(DeliveryMode.Delivery));
            ListDispatchAddressesCommand = CreateSyncCommand(() => ListAddresses(DeliveryMode.Dispatch));
            // Uses the current basket's mode, so it needs a basket to exist.
            ChangeAddressCommand = CreateSyncCommand(() => ListAddresses(CurrentBasket.DeliveryMode));
            // The wanted time arrives as the command parameter.
            SetWantedTimeCommand = CreateCommand<DateTime>(time => SetTimeWantedAsync(TimeMode.AdvancedOrder, time));
            SetWantedAsapCommand = CreateCommand(() => SetTimeWantedAsync(TimeMode.Asap, null));
            SetWantedManualFireCommand = CreateCommand(() => SetTimeWantedAsync(TimeMode.ManualFire, null));
            ApplyCouponCommand = CreateCommand<string>(ApplyCouponAsync);
            RemoveCouponCommand = CreateCommand(RemoveCouponAsync);
            LoyaltyCommand = CreateSyncCommand(ShowLoyalty);
            OffersCommand = CreateSyncCommand(() => ShowViewModel<OffersListViewModel>());
            RemoveProductCommand = CreateCommand<BasketProduct>(RemoveProductAsync);
            EditProductCommand = CreateSyncCommand<BasketProduct>(EditProduct);
            CheckoutCommand = CreateCommand(CheckoutAsync);
            // Does nothing unless the restaurant supports basket transfers.
            TransferBasketCommand = CreateSyncCommand(() =>
            {
                if (Restaurant?.SupportsBasketTransfers ?? false)
                {
                    ShowViewModel<FindLocationsViewModel>(new { transferBasket = true });
                }
            });
            // Held until Dispose releases the token.
            Subscribe<StateChangedMessage>(OnStateChanged);
        }

        /// <summary>
        /// With no restaurant loaded only pickup is offered.
        /// </summary>
        public IList<DeliveryMode> SupportedDeliveryModes =>
            Restaurant?.SupportedDeliveryModes ?? new List<DeliveryMode> { DeliveryMode.Pickup };

        public bool CurrentDeliveryModeRequiresAddress =>
            CurrentBasket != null && (CurrentBasket.DeliveryMode == DeliveryMode.Delivery || CurrentBasket.DeliveryMode == DeliveryMode.Dispatch);

        /// <summary>
        /// True when any reward is already applied to the basket.
        /// </summary>
        public bool WarnAboutCouponRedemption => CurrentBasket?.AppliedRewards?.Any() ?? false;
        public IList<LoyaltyReward> LoyaltyScheme
        {
            get { return _loyaltyScheme; }
            private set { SetProperty(ref _loyaltyScheme, value); }
        }

        /// <summary>
        /// Last selectable local minute. With AdvanceOrderDays 3 it is midnight today plus 3 days
        /// minus one minute, which is 23:59 two days from today. A value of 0, or no restaurant,
        /// gives 23:59 today.
        /// </summary>
        public DateTime LocalAdvanceOrderTimeMaximum =>
            DateTime.Now.Date.AddDays(Math.Max(1, Restaurant?.AdvanceOrderDays ?? 1)).AddMinutes(-1);

        public IMvxCommand SetPickupCommand { get; }
        public IMvxCommand SetCurbsideCommand { get; }
        public IMvxCommand SetDriveThruCommand { get; }
        public IMvxCommand SetDeliveryCommand { get; }
        public IMvxCommand SetDispatchCommand { get; }
        public IMvxCommand ListDeliveryAddressesCommand { get; }
        public IMvxCommand ListDispatchAddressesCommand { get; }
        public IMvxCommand ChangeAddressCommand { get; }
        public IMvxCommand SetWantedTimeCommand { get; }
        public IMvxCommand SetWantedAsapCommand { get; }
        public IMvxCommand SetWantedManualFireCommand { get; }
        public IMvxCommand ApplyCouponCommand { get; }
        public IMvxCommand RemoveCouponCommand { get; }
        public IMvxCommand LoyaltyCommand { get; }
        public IMvxCommand OffersCommand { get; }
        public bool ShowsOffers => (Configuration?.SupportsOffersInbox ?? false) && IsUserLoggedIn;
        public IMvxCommand RemoveProductCommand { get; }
        public IMvxCommand EditProductCommand { get; }
        public IMvxCommand CheckoutCommand { get; }
        public IMvxCommand TransferBasketCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            var basket = CurrentBasket;
            if (basket == null)
            {
                return false;
            }

            // The stored basket only supplies the id; the screen works on a fresh copy from the
            // server.
            basket = await ApiClient.GetBasketAsync(basket.Id);
            // The restaurant is fetched when none is loaded or it is not the basket's restaurant.
            if (Restaurant == null || Restaurant.Id != basket.RestaurantId)
            {
                StateManager.CurrentRestaurant = await ApiClient.GetRestaurantAsync(basket.RestaurantId);
            }

            // The basket is stored before loyalty loads because LoadLoyaltyAsync reads
            // CurrentBasket.
            StateManager.CurrentBasket = basket;
            await LoadLoyaltyAsync();
            RaiseAll();
            return true;
        }

        private async Task LoadLoyaltyAsync()
        {
            // Rewards are fetched only for a logged-in user at a loyalty restaurant with a basket.
            // A failed fetch is logged and leaves no scheme instead of failing the load.
            if (Restaurant != null && Restaurant.SupportsLoyalty && IsUserLoggedIn && CurrentBasket != null)
            {
                try
                {
                    LoyaltyScheme = await ApiClient.GetBasketRewardsAsync(CurrentBasket.Id);
                }
                catch (Exception ex)
                {
                    Logger?.Error(ex);
                    LoyaltyScheme = null;
                }
            }
            else
            {
                LoyaltyScheme = null;
            }
        }

        private void OnStateChanged(StateChangedMessage message)
        {
            // A new basket or restaurant can change every derived value, so all of them are
            // raised.
            if (message.PropertyName == nameof(IStateManager.CurrentBasket)
                || message.PropertyName == nameof(IStateManager.CurrentRestaurant))
            {
                RaiseAll();
            }
            else if (message.PropertyName == nameof(IStateManager.CurrentUser))
            {
                RaisePropertiesChanged(nameof(CurrentUser), nameof(ShowsOffers));
                // Not awaited; LoadLoyaltyAsync catches fetch errors itself.
                _ = LoadLoyaltyAsync();
            }
        }

        private void RaiseAll()
        {
            RaiseBasketChanged();
            RaisePropertiesChanged(nameof(SupportedDeliveryModes), nameof(CurrentDeliveryModeRequiresAddress),
                nameof(WarnAboutCouponRedemption));
        }

        private void Update(Basket basket)
        {
            // A null response leaves the stored basket as it was.
            if (basket != null)
            {
                StateManager.CurrentBasket = basket;
            }
        }

        private async Task<int> SetDeliveryModeAsync(DeliveryMode mode)
        {
            Update(await ApiClient.SetDeliveryModeAsync(CurrentBasket.Id, mode));
            return CommandSucceeded;
        }

        private void ListAddresses(DeliveryMode mode)
        {
            // Logged-in users choose from saved addresses; guests go straight to entering a new
            // one.
            if (IsUserLoggedIn)
            {
                ShowViewModel<DeliveryAddressesViewModel>(new { mode });
            }
            else
            {
                ShowViewModel<AddNewDeliveryAddressViewModel>(new { mode });
            }
        }

        private async Task<int> SetTimeWantedAsync(TimeMode mode, DateTime? time)
        {
            Update(await ApiClient.SetTimeWantedAsync(CurrentBasket.Id, mode, time));
            return CommandSucceeded;
        }

        private async Task<int> ApplyCouponAsync(string code)
        {
            // A blank code means nothing to do and reports success without a call.
            if (string.IsNullOrWhiteSpace(code))
            {
                return CommandSucceeded;
            }

            Update(await ApiClient.ApplyCouponAsync(CurrentBasket.Id, code.Trim()));
            return CommandSucceeded;
        }

        private async Task<int> RemoveCouponAsync()
        {
            Update(await ApiClient.RemoveCouponAsync(CurrentBasket.Id));
            return CommandSucceeded;
        }

        private void ShowLoyalty()
        {
            if (!IsUserLoggedIn)
            {
                ShowViewModel<LoginViewModel>();
                return;
            }

            ShowViewModel<LoyaltyRewardsViewModel>();
        }

        private async Task<int> RemoveProductAsync(BasketProduct product)
        {
            // A null row is ignored and reports success.
            if (product == null)
            {
                return CommandSucceeded;
            }

            var basket = await ApiClient.RemoveProductAsync(CurrentBasket.Id, product.Id);
            Update(basket);
            return CommandSucceeded;
        }

        private void EditProduct(BasketProduct product)
        {
            if (product != null && CurrentBasket != null)
            {
                ShowViewModel<EditBasketProductViewModel>(new
                {
                    restaurantId = CurrentBasket.RestaurantId,
                    productId = product.ProductId,
                    basketProductId = product.Id
                });
            }
        }

        private async Task<int> CheckoutAsync()
        {
            var basket = CurrentBasket;
            // An empty basket fails with a message before any checkout step runs.
            if (basket == null || !basket.Products.Any())
            {
                return Fail("Basket_Empty", CommandFailed);
            }

            // A delivery or dispatch basket without an address opens the address screens instead
            // and reports failure, so checkout does not start until an address is set.
            if (CurrentDeliveryModeRequiresAddress && basket.DeliveryAddress == null)
            {
                ListAddresses(basket.DeliveryMode);
                return CommandFailed;
            }

            await ContinueCheckoutAsync(CheckoutStep.Basket);
            return CommandSucceeded;
        }
    }
}
