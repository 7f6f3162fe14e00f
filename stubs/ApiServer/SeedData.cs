// Stand-in for the ordering API server's database: the shape of data.json, read once at start.
using System.Collections.Generic;
using OloApiClient.Entities;

namespace ApiServer
{
    public class SeedData
    {
        public List<Restaurant> Restaurants { get; set; } = new List<Restaurant>();
        public List<MenuSeed> Menus { get; set; } = new List<MenuSeed>();
        public List<CouponSeed> Coupons { get; set; } = new List<CouponSeed>();
        public List<GiftCardSeed> GiftCards { get; set; } = new List<GiftCardSeed>();
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
    }

    public class MenuSeed
    {
        public List<long> RestaurantIds { get; set; } = new List<long>();
        public Menu Menu { get; set; }
    }

    public class CouponSeed
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal PercentOff { get; set; }
        public decimal AmountOff { get; set; }
        public decimal MinimumSubTotal { get; set; }
    }

    public class GiftCardSeed
    {
        public string Number { get; set; }
        public string Pin { get; set; }
        public decimal Balance { get; set; }
    }

    /// <summary>
    /// A user as data.json gives it, kept by the store as the account.
    /// </summary>
    public class UserRecord
    {
        public long Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public string Country { get; set; }
        public string ExternalProvider { get; set; }
        public int LoyaltyPoints { get; set; }
        public ContactOptions ContactOptions { get; set; } = new ContactOptions();
        public List<DeliveryAddress> DeliveryAddresses { get; set; } = new List<DeliveryAddress>();
        public List<BillingAccountSeed> BillingAccounts { get; set; } = new List<BillingAccountSeed>();
        public List<LoyaltyReward> Rewards { get; set; } = new List<LoyaltyReward>();
        public List<LoyaltyReward> Offers { get; set; } = new List<LoyaltyReward>();
        public List<long> FavoriteLocationIds { get; set; } = new List<long>();
        public List<PastOrderSeed> PastOrders { get; set; } = new List<PastOrderSeed>();
        public List<FavoriteSeed> Favorites { get; set; } = new List<FavoriteSeed>();

        /// <summary>
        /// Kept by the store, not read from the data file: the ids of the user's placed orders.
        /// </summary>
        internal List<string> OrderIds { get; } = new List<string>();

        /// <summary>
        /// Kept by the store, not read from the data file: the saved favourites with the lines they order.
        /// </summary>
        internal List<Store.FavoriteRecord> SavedFavorites { get; } = new List<Store.FavoriteRecord>();
    }

    public class BillingAccountSeed : BillingAccount
    {
        /// <summary>
        /// For a saved gift card: the card it draws on.
        /// </summary>
        public string GiftCardNumber { get; set; }
    }

    public class PastOrderSeed
    {
        public long RestaurantId { get; set; }
        public DeliveryMode DeliveryMode { get; set; }
        public int DaysAgo { get; set; }
        public List<BasketProductRequest> Products { get; set; } = new List<BasketProductRequest>();
    }

    public class FavoriteSeed
    {
        public string Name { get; set; }
        public long RestaurantId { get; set; }
        public DeliveryMode DeliveryMode { get; set; }
        public List<BasketProductRequest> Products { get; set; } = new List<BasketProductRequest>();
    }
}
