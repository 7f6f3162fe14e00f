/*
 * Shows one placed order and runs the actions a customer can take on it. Init stores the order id,
 * and LoadAsync, which the base class runs when the view model starts, reuses the state manager's
 * last order when its id matches or else fetches it. It then resolves the order's restaurant in
 * the same way. Setting Order raises change notices for every flag and text derived from it, so
 * the buttons follow the order's state. Commands go through the base class's safe runners, which
 * show errors and report a result code; creating an account and saving a favourite also toggle a
 * busy flag and raise SafeOperationCompleted.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using AppCore.ViewModels.Checkout;
using AppCore.ViewModels.User;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Base
{
    /// <summary>
    /// A placed order and what can be done with it: save as favourite, turn a guest into an account, cancel,
    /// reorder, check in, follow a delivery.
    /// </summary>
    public abstract class OrderDisplayViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Id of the shown order. Init sets it, LoadAsync replaces it with the loaded order's id,
        /// and every API call and navigation here uses it.
        /// </summary>
        private string _orderId;
        private OrderStatus _order;
        private Restaurant _restaurant;
        private string _password;
        private string _favoriteName;
        private bool _isCreatingAccount;
        private bool _isSavingFavorite;

        protected OrderDisplayViewModelBase()
        {
            // These two run through RunSafeOperationAsync, which sets the named flag while the
            // work runs. It then raises SafeOperationCompleted with that flag's name and whether
            // the result was other than CommandFailed.
            ConvertToAccountCommand = CreateCommand(() => RunSafeOperationAsync(nameof(IsCreatingAccount), flag => IsCreatingAccount = flag, ConvertToAccountAsync));
            SaveFavoriteCommand = CreateCommand(() => RunSafeOperationAsync(nameof(IsSavingFavorite), flag => IsSavingFavorite = flag, SaveFavoriteAsync));
            CancelOrderCommand = CreateCommand(CancelOrderAsync);
            ReOrderCommand = CreateCommand(ReOrderAsync);
            // The navigation commands pass the order id as a navigation parameter. The check-in
            // screens also get this view model's type name as origin.
            ManualFireOrderCommand = CreateSyncCommand(() => ShowViewModel<ManualFireHandoffChoicesViewModel>(new { orderId = _orderId, origin = GetType().Name }));
            OloCurbisdeArrivedCommand = CreateSyncCommand(() => ShowViewModel<ManualFireCustomFieldsViewModel>(new { orderId = _orderId, mode = DeliveryMode.Curbside, origin = GetType().Name }));
            TrackDeliveryCommand = CreateSyncCommand(() => ShowViewModel<DispatchStatusViewModel>(new { orderId = _orderId }));
        }

        public OrderStatus Order
        {
            get { return _order; }
            protected set
            {
                // SetProperty gives true only on a real change, so the derived notices are not
                // raised when the same order is assigned again.
                if (SetProperty(ref _order, value))
                {
                    RaiseOrderChanged();
                }
            }
        }

        public Restaurant Restaurant
        {
            get { return _restaurant; }
            private set { SetProperty(ref _restaurant, value); }
        }
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
        public string FavoriteName
        {
            get { return _favoriteName; }
            set { SetProperty(ref _favoriteName, value); }
        }
        public bool IsCreatingAccount
        {
            get { return _isCreatingAccount; }
            private set { SetProperty(ref _isCreatingAccount, value); }
        }
        public bool IsSavingFavorite
        {
            get { return _isSavingFavorite; }
            private set { SetProperty(ref _isSavingFavorite, value); }
        }

        /// <summary>
        /// A curbside order that is not manual-fire, is still received and is not checked in needs
        /// the arrival check-in. A manual-fire order is covered by CanManualFire instead.
        /// </summary>
        public bool OrderNeedsOloCheckin => Order != null && Order.DeliveryMode == DeliveryMode.Curbside
            && Order.TimeMode != TimeMode.ManualFire && !Order.IsCheckedIn && Order.Status == OrderState.Received;

        public bool CanManualFire => Order != null && Order.TimeMode == TimeMode.ManualFire
            && !Order.IsCheckedIn && Order.Status == OrderState.Received;

        public bool IsPendingCheckIn => OrderNeedsOloCheckin || CanManualFire;
        public bool CanCancel => Order?.CanCancel ?? false;
        public bool CanSaveFavorite => IsUserLoggedIn && Order != null && Order.Status != OrderState.Cancelled;
        /// <summary>
        /// A guest sees this only for a guest order, while CanSaveFavorite needs a logged-in user;
        /// logging in therefore swaps which of the two is true.
        /// </summary>
        public bool CanConvertToAccount => !IsUserLoggedIn && (Order?.IsGuestOrder ?? false);
        public bool IsDispatch => Order?.DeliveryMode == DeliveryMode.Dispatch;
        public string OrderNumberText => Order == null ? null : GetText("OrderDisplay_OrderNumber", Order.OloId);
        /// <summary>
        /// Uses a fixed US culture, so a ready time of 14:05 shows as 2:05 PM on any device locale.
        /// Null when there is no order or no ready time.
        /// </summary>
        public string ReadyTimeText => Order?.ReadyTime?.ToString("h:mm tt", CultureInfo.GetCultureInfo("en-US"));
        public IMvxCommand ConvertToAccountCommand { get; }
        public IMvxCommand SaveFavoriteCommand { get; }
        public IMvxCommand CancelOrderCommand { get; }
        public IMvxCommand ReOrderCommand { get; }
        public IMvxCommand ManualFireOrderCommand { get; }
        public IMvxCommand OloCurbisdeArrivedCommand { get; }
        public IMvxCommand TrackDeliveryCommand { get; }

        public void Init(string orderId) => _orderId = orderId;

        protected override async Task<bool> LoadAsync()
        {
            // The state manager's last order is reused only when its id equals the requested id.
            // With no id and no match, loading returns false, which the base class records as
            // LoadingSuccessful false.
            var last = StateManager?.LastOrder;
            var order = last != null && last.Id == _orderId ? last : null;
            if (string.IsNullOrEmpty(_orderId) && order == null)
            {
                return false;
            }

            order = order ?? await ApiClient.GetOrderAsync(_orderId);
            // Keeps the id in step with the order actually shown.
            _orderId = order.Id;
            // Same reuse rule for the restaurant: the current one when its id matches the order's
            // restaurant, otherwise fetched.
            var current = StateManager?.CurrentRestaurant;
            Restaurant = current != null && current.Id == order.RestaurantId
                ? current
                : await ApiClient.GetRestaurantAsync(order.RestaurantId);
            Order = order;
            return true;
        }

        /// <summary>
        /// Refreshes the order so the check-in flags can change. It is skipped before the first
        /// load, and a failure is only logged, with no message shown.
        /// </summary>
        public async Task UpdatePendingCheckInStatus()
        {
            if (string.IsNullOrEmpty(_orderId) || Order == null || ApiClient == null)
            {
                return;
            }

            try
            {
                var order = await ApiClient.GetOrderAsync(_orderId);
                // The assignment is sent to the main thread because it raises property-change
                // notices for the view.
                RunOnMainThread(() => Order = order);
            }
            catch (Exception ex)
            {
                Logger?.Error(ex);
            }
        }

        public void LogStoreReviewEvent() => LogEvent("AppReview", "StartedFromOrder", string.Empty);

        private void RaiseOrderChanged()
        {
            // Every property computed from Order, so that each one is re-read when the order
            // changes.
            RaisePropertiesChanged(nameof(OrderNeedsOloCheckin), nameof(CanManualFire), nameof(IsPendingCheckIn),
                nameof(CanCancel), nameof(CanSaveFavorite), nameof(CanConvertToAccount), nameof(IsDispatch),
                nameof(OrderNumberText), nameof(ReadyTimeText));
        }

        /// <summary>
        /// A blank password fails with a message. On success the new user becomes the current user,
        /// and the flags are raised again because CanConvertToAccount and CanSaveFavorite read
        /// IsUserLoggedIn, not only Order.
        /// </summary>
        private async Task<int> ConvertToAccountAsync()
        {
            if (string.IsNullOrWhiteSpace(Password))
            {
                return Fail("OrderDisplay_CreateAccount_PasswordRequired", CommandFailed);
            }

            var user = await ApiClient.CreateAccountFromOrderAsync(_orderId, Password);
            StateManager.CurrentUser = user;
            Password = string.Empty;
            RaiseOrderChanged();
            return CommandSucceeded;
        }

        private async Task<int> SaveFavoriteAsync()
        {
            if (string.IsNullOrWhiteSpace(FavoriteName))
            {
                return Fail("OrderDisplay_FavoriteNameRequired", CommandFailed);
            }

            // The name is sent trimmed and the field is cleared only after the save returned.
            await ApiClient.SaveFavoriteAsync(_orderId, FavoriteName.Trim());
            FavoriteName = string.Empty;
            ShowMessage(GetText("OrderDisplay_FavoriteSaved"));
            return CommandSucceeded;
        }

        private async Task<int> CancelOrderAsync()
        {
            // The API gives back the updated order, and assigning it refreshes CanCancel and the
            // other flags.
            Order = await ApiClient.CancelOrderAsync(_orderId);
            return CommandSucceeded;
        }

        private async Task<int> ReOrderAsync()
        {
            // The server builds a new basket from this order. The shown restaurant is reused when
            // loaded, otherwise fetched by the basket's restaurant id, and it is stored before the
            // basket.
            var basket = await ApiClient.ReorderAsync(_orderId);
            StateManager.CurrentRestaurant = Restaurant ?? await ApiClient.GetRestaurantAsync(basket.RestaurantId);
            StateManager.CurrentBasket = basket;
            // Stored payments are cleared before the basket screen opens.
            StateManager.Payments = null;
            ShowViewModel<BasketViewModel>();
            return CommandSucceeded;
        }
    }
}
