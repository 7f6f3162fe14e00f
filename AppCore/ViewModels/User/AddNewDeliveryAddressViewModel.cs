/*
 * Form for a new delivery address. The add command checks street, zip and city in that order and
 * builds a DeliveryAddress. For a signed-in user it first saves the address to the account. With a
 * current basket it sets the address and the delivery mode on the basket, stores the result and
 * returns to the basket screen. Without a basket it just closes.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>A new delivery address: street, building, city, zip, phone, instructions; used for the basket (and kept for a
    /// signed-in user).</summary>
    public class AddNewDeliveryAddressViewModel : ViewModelBase
    {
        /// <summary>
        /// Codes returned through Fail by the add command to identify the missing field.
        /// </summary>
        public const int StreetAddressMissing = 100;
        public const int ZipCodeMissing = 200;
        public const int CityMissing = 300;
        /// <summary>
        /// Defaults to Delivery unless Init passes another mode; it is applied to the basket right
        /// after the address.
        /// </summary>
        private DeliveryMode _mode = DeliveryMode.Delivery;
        private string _streetAddress;
        private string _building;
        private string _city;
        private string _zipCode;
        private string _phoneNumber;
        private string _specialInstructions;
        /// <summary>
        /// Set only by RegisterDeliveryBannerDisplayedCommand, so the view can tell the banner was
        /// already shown.
        /// </summary>
        private bool _bannerDisplayed;

        public AddNewDeliveryAddressViewModel()
        {
            AddNewDeliveryAddressCommand = CreateCommand(AddAsync);
            RegisterDeliveryBannerDisplayedCommand = CreateSyncCommand(() => BannerDisplayed = true);
        }

        public string StreetAddress
        {
            get { return _streetAddress; }
            set { SetProperty(ref _streetAddress, value); }
        }
        public string Building
        {
            get { return _building; }
            set { SetProperty(ref _building, value); }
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
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { SetProperty(ref _phoneNumber, value); }
        }
        public string SpecialInstructions
        {
            get { return _specialInstructions; }
            set { SetProperty(ref _specialInstructions, value); }
        }
        public bool BannerDisplayed
        {
            get { return _bannerDisplayed; }
            private set { SetProperty(ref _bannerDisplayed, value); }
        }
        public IMvxCommand AddNewDeliveryAddressCommand { get; }
        public IMvxCommand RegisterDeliveryBannerDisplayedCommand { get; }

        public void Init(DeliveryMode mode = DeliveryMode.Delivery) => _mode = mode;

        private async Task<int> AddAsync()
        {
            // Validation stops at the first missing field, in the order street, zip, city.
            if (string.IsNullOrWhiteSpace(StreetAddress))
            {
                return Fail("AddNewDeliveryAddress_StreetRequired", StreetAddressMissing);
            }

            if (string.IsNullOrWhiteSpace(ZipCode))
            {
                return Fail("AddNewDeliveryAddress_ZipRequired", ZipCodeMissing);
            }

            if (string.IsNullOrWhiteSpace(City))
            {
                return Fail("AddNewDeliveryAddress_CityRequired", CityMissing);
            }

            // Only the three required fields are trimmed; building, phone and instructions go as
            // typed, possibly null.
            var address = new DeliveryAddress
            {
                StreetAddress = StreetAddress.Trim(),
                Building = Building,
                City = City.Trim(),
                ZipCode = ZipCode.Trim(),
                PhoneNumber = PhoneNumber,
                SpecialInstructions = SpecialInstructions
            };

            if (IsUserLoggedIn)
            {
                // The server's returned address replaces the local one, so the basket below gets
                // the saved copy.
                address = await ApiClient.AddDeliveryAddressAsync(address);
            }

            var basket = StateManager?.CurrentBasket;
            if (basket != null)
            {
                // Mode is set after the address, and each call uses the Id of the basket returned
                // by the previous call.
                basket = await ApiClient.SetDeliveryAddressAsync(basket.Id, address);
                basket = await ApiClient.SetDeliveryModeAsync(basket.Id, _mode);
                StateManager.CurrentBasket = basket;
                NavigateBackTo<BasketViewModel>();
            }
            else
            {
                // Without a basket there is nothing to update, so the form only closes.
                CloseSelf();
            }

            return CommandSucceeded;
        }
    }
}
