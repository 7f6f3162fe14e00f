using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Checkout;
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
            AddNewDeliveryAddressCommand = CreateSyncCommand(() => ShowViewModel<AddNewDeliveryAddressViewModel>(new { mode = _mode }));
            RegisterDeliveryBannerDisplayedCommand = CreateSyncCommand(() => BannerDisplayed = true);
        }

        public MvxObservableCollection<DeliveryAddress> DeliveryAddresses { get; } = new MvxObservableCollection<DeliveryAddress>();

        public bool HasAddresses => DeliveryAddresses.Count > 0;

        /// <summary>
        /// Whether the basket is being set up (a tap picks the address for it).
        /// </summary>
        public bool IsForBasket => StateManager?.CurrentBasket != null;

        /// <summary>
        /// The delivery notice has been shown on this screen.
        /// </summary>
        public bool BannerDisplayed
        {
            get => _bannerDisplayed;
            private set => SetProperty(ref _bannerDisplayed, value);
        }

        public IMvxCommand SelectDeliveryAddressCommand { get; }

        public IMvxCommand DeleteDeliveryAddressCommand { get; }

        public IMvxCommand AddNewDeliveryAddressCommand { get; }

        public IMvxCommand RegisterDeliveryBannerDisplayedCommand { get; }

        public void Init(DeliveryMode mode = DeliveryMode.Delivery)
        {
            _mode = mode;
        }

        protected override async Task<bool> LoadAsync()
        {
            if (IsUserLoggedIn)
            {
                DeliveryAddresses.ReplaceWith(await ApiClient.GetDeliveryAddressesAsync());
            }

            RaisePropertyChanged(nameof(HasAddresses));
            return true;
        }

        public override void OnResume()
        {
            base.OnResume();
            RaisePropertyChanged(nameof(IsForBasket));
        }

        private async Task<int> SelectAsync(DeliveryAddress address)
        {
            var basket = StateManager?.CurrentBasket;
            if (address == null || basket == null)
            {
                return CommandSucceeded;
            }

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

            var index = DeliveryAddresses.IndexOf(address);
            await ApiClient.DeleteDeliveryAddressAsync(address.Id);
            DeliveryAddresses.Remove(address);
            RaisePropertyChanged(nameof(HasAddresses));
            return DeliveryAddresses.Count == 0 ? 0 : System.Math.Min(index, DeliveryAddresses.Count - 1);
        }
    }
}
