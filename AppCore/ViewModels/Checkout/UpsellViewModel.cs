/*
 * Lists the restaurant's suggested products for the current basket and adds one when it is tapped.
 * A product goes straight into the basket, or through the product editor when it has required
 * options. Items added through the editor are marked on resume by matching the basket's products
 * against the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The restaurant's suggested products before checkout; each can be added to the basket.
    /// </summary>
    public class UpsellViewModel : CheckoutViewModelBase
    {
        private IList<UpsellItem> _items = new List<UpsellItem>();

        public UpsellViewModel()
        {
            AddUpsellProductCommand = CreateCommand<UpsellItem>(AddProductAsync);
            ContinueCheckoutCommand = CreateCommand(() => ContinueCheckoutAsync(CheckoutStep.Upsell));
        }

        public IList<UpsellItem> UpsellProducts
        {
            get { return _items; }
            private set { SetProperty(ref _items, value); }
        }
        public IMvxCommand AddUpsellProductCommand { get; }
        public IMvxCommand ContinueCheckoutCommand { get; }

        public override void OnResume()
        {
            base.OnResume();
            foreach (var item in UpsellProducts)
            {
                // The |= only ever sets the flag, so an item stays marked even after its product
                // leaves the basket.
                item.IsAdded |= CurrentBasket?.Products?.Any(p => p.ProductId == item.Product.Id) ?? false;
            }
        }

        protected override async Task<bool> LoadAsync()
        {
            if (CurrentBasket == null)
            {
                return false;
            }

            var products = await ApiClient.GetUpsellsAsync(CurrentBasket.Id);
            UpsellProducts = products.Select(p => new UpsellItem(p)).ToList();
            return true;
        }

        private async Task<int> AddProductAsync(UpsellItem item)
        {
            if (item == null || item.IsAdded)
            {
                return CommandSucceeded;
            }

            // A product with any option group that needs at least one choice can't be added as it
            // is. The editor opens and closes after adding, and IsAdded is set later by OnResume.
            if (item.Product.OptionGroups?.Any(g => g.MinSelects > 0) ?? false)
            {
                ShowViewModel<Vendor.EditBasketProductViewModel>(new { restaurantId = CurrentBasket.RestaurantId, productId = item.Product.Id, closeAfterAdd = true });
                return CommandSucceeded;
            }

            var basket = await ApiClient.AddProductAsync(CurrentBasket.Id, new BasketProductRequest { ProductId = item.Product.Id, Quantity = 1 });
            // The server returns the updated basket, which replaces the current one.
            StateManager.CurrentBasket = basket;
            AnalyticsEngine?.LogAddItemToBasket(basket, item.Product.Id);
            item.IsAdded = true;
            return CommandSucceeded;
        }
    }
}
