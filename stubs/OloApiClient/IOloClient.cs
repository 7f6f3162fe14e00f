// Stand-in for the ordering API client library's client interface: one async method per server call.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OloApiClient.Entities;

namespace OloApiClient
{
    public interface IOloClient
    {
        /// <summary>
        /// Token of the signed-in user, sent on calls that need one; null when signed out.
        /// </summary>
        string AuthToken { get; set; }

        Task<IList<Restaurant>> GetRestaurantsNearAsync(double latitude, double longitude, double radiusMiles = 50, int limit = 20);
        Task<Restaurant> GetRestaurantAsync(long restaurantId);
        Task<Menu> GetMenuAsync(long restaurantId);
        Task NotifyWhenOrderingAvailableAsync(long restaurantId, string emailAddress);

        Task<Basket> CreateBasketAsync(long restaurantId);
        Task<Basket> GetBasketAsync(string basketId);
        Task<Basket> AddProductAsync(string basketId, BasketProductRequest product);
        Task<Basket> UpdateProductAsync(string basketId, long basketProductId, BasketProductRequest product);
        Task<Basket> RemoveProductAsync(string basketId, long basketProductId);
        Task<Basket> SetDeliveryModeAsync(string basketId, DeliveryMode mode);
        Task<Basket> SetTimeWantedAsync(string basketId, TimeMode mode, DateTime? timeWanted);
        Task<Basket> SetDeliveryAddressAsync(string basketId, DeliveryAddress address);
        Task<Basket> ApplyCouponAsync(string basketId, string couponCode);
        Task<Basket> RemoveCouponAsync(string basketId);
        Task<Basket> SetTipAsync(string basketId, decimal amount);
        Task<Basket> ApplyRewardAsync(string basketId, string reference);
        Task<Basket> RemoveRewardAsync(string basketId, string reference);
        Task<Basket> SetCustomFieldAsync(string basketId, long fieldId, string value);
        Task<Basket> TransferBasketAsync(string basketId, long restaurantId);
        Task<IList<Product>> GetUpsellsAsync(string basketId);
        Task<IList<LoyaltyReward>> GetBasketRewardsAsync(string basketId);
        Task<OrderStatus> SubmitOrderAsync(string basketId, SubmitOrderRequest request);
        Task<GiftCardBalance> GetGiftCardBalanceAsync(string cardNumber, string pin);

        Task<OrderStatus> GetOrderAsync(string orderId);
        Task<OrderStatus> CancelOrderAsync(string orderId);
        Task<OrderStatus> CheckInAsync(string orderId, CheckInRequest request);
        Task<Basket> ReorderAsync(string orderId);
        Task<User> CreateAccountFromOrderAsync(string orderId, string password);

        Task<User> CreateUserAsync(CreateUserRequest request);
        Task<User> SignInAsync(string emailAddress, string password);
        Task ForgotPasswordAsync(string emailAddress);
        Task<User> GetUserAsync();
        Task<User> UpdateUserAsync(User details);
        Task ChangePasswordAsync(string currentPassword, string newPassword);
        Task<ContactOptions> GetContactOptionsAsync();
        Task<ContactOptions> UpdateContactOptionsAsync(ContactOptions options);
        Task<IList<DeliveryAddress>> GetDeliveryAddressesAsync();
        Task<DeliveryAddress> AddDeliveryAddressAsync(DeliveryAddress address);
        Task DeleteDeliveryAddressAsync(long addressId);
        Task<IList<BillingAccount>> GetBillingAccountsAsync();
        Task DeleteBillingAccountAsync(long billingAccountId);
        Task<IList<OrderStatus>> GetRecentOrdersAsync();
        Task<IList<Favorite>> GetFavoritesAsync();
        Task<Favorite> SaveFavoriteAsync(string orderId, string name);
        Task DeleteFavoriteAsync(long favoriteId);
        Task<Basket> CreateBasketFromFavoriteAsync(long favoriteId);
        Task<IList<LoyaltyReward>> GetOffersAsync();
        Task<IList<Restaurant>> GetFavoriteLocationsAsync();
        Task AddFavoriteLocationAsync(long restaurantId);
        Task RemoveFavoriteLocationAsync(long restaurantId);

        Task SubmitFeedbackAsync(FeedbackSubmission feedback);

        /// <summary>
        /// URL of the external provider's sign-in page; it redirects to returnUri with "?token=..." (or "?error=...").
        /// </summary>
        string GetExternalLoginUrl(string provider, string returnUri);
    }
}
