/*
 * The signed-in user's saved delivery addresses. Loading fills the list from the server only when
 * signed in. Selecting one sets it and the delivery mode on the current basket and closes the
 * screen. Deleting removes it on the server and then locally, and returns an index the view can
 * select next. Adding opens the new-address form with the same mode.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The signed-in user's delivery addresses: pick one for the basket, delete one, or add one.
    /// </summary>
    public class DeliveryAddressesViewModel : ViewModelBase
    {
        private DeliveryMode _mode = DeliveryMode.Delivery;
        private bool _bannerDisplayed;

        public DeliveryAddressesViewModel()
        {
            SelectDeliveryAddressCommand = CreateCommand<DeliveryAddress>(SelectAsync);
            DeleteDeliveryAddressCommand = CreateCommand<DeliveryAddress>(DeleteAsync);
            // Passes the mode along so the add form applies the same delivery mode to the basket.
            AddNewDeliveryAddressCommand = CreateSyncCommand(() => ShowViewModel<AddNewDeliveryAddressViewModel>(new { mode = _mode }));
            RegisterDeliveryBannerDisplayedCommand = CreateSyncCommand(() => BannerDisplayed = true);
        }

        public MvxObservableCollection<DeliveryAddress> DeliveryAddresses { get; } = new MvxObservableCollection<DeliveryAddress>();
        public bool BannerDisplayed
        {
            get { return _bannerDisplayed; }
            private set { SetProperty(ref _bannerDisplayed, value); }
        }
        public IMvxCommand SelectDeliveryAddressCommand { get; }
        public IMvxCommand DeleteDeliveryAddressCommand { get; }
        public IMvxCommand AddNewDeliveryAddressCommand { get; }
        public IMvxCommand RegisterDeliveryBannerDisplayedCommand { get; }

        public void Init(DeliveryMode mode = DeliveryMode.Delivery) => _mode = mode;

        protected override async Task<bool> LoadAsync()
        {
            // A signed-out user gets an empty list, but the load still succeeds.
            if (IsUserLoggedIn)
            {
                DeliveryAddresses.ReplaceWith(await ApiClient.GetDeliveryAddressesAsync());
            }

            return true;
        }

        private async Task<int> SelectAsync(DeliveryAddress address)
        {
            var basket = StateManager?.CurrentBasket;
            // Without an address or a basket, nothing changes and the command still succeeds.
            if (address == null || basket == null)
            {
                return CommandSucceeded;
            }

            // Address first, then mode, each on the basket the previous call returned.
            basket = await ApiClient.SetDeliveryAddressAsync(basket.Id, address);
            basket = await ApiClient.SetDeliveryModeAsync(basket.Id, _mode);
            StateManager.CurrentBasket = basket;
            CloseSelf();
            return CommandSucceeded;
        }

        private async Task<int> DeleteAsync(DeliveryAddress address)
        {
            if (address == null)
            {
                return CommandSucceeded;
            }

            // The index is taken before removal so the result can point at the neighbouring
            // address.
            var index = DeliveryAddresses.IndexOf(address);
            // The local list changes only after the server delete returns.
            await ApiClient.DeleteDeliveryAddressAsync(address.Id);
            DeliveryAddresses.Remove(address);
            // Returns 0 once the list is empty, else the old index capped at the last item.
            // Deleting index 2 of 3 leaves 2 items, giving min(2, 1) = 1.
            return DeliveryAddresses.Count == 0 ? 0 : System.Math.Min(index, DeliveryAddresses.Count - 1);
        }
    }
}
