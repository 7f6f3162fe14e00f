// Stand-in for the ordering API client library's client: JSON over HTTP to the ordering server.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using OloApiClient.Entities;

namespace OloApiClient
{
    public class OloClient : IOloClient
    {
        private readonly HttpClient _http;

        public OloClient(HttpMessageHandler handler, string baseAddress)
        {
            _http = new HttpClient(handler ?? new HttpClientHandler(), disposeHandler: false);
            var address = string.IsNullOrEmpty(baseAddress) ? "http://127.0.0.1:5080/" : baseAddress;
            if (!address.EndsWith("/"))
            {
                address += "/";
            }
            _http.BaseAddress = new Uri(address);
        }

        public string AuthToken { get; set; }

        public Task<IList<Restaurant>> GetRestaurantsNearAsync(double latitude, double longitude, double radiusMiles = 50, int limit = 20) =>
            Send<IList<Restaurant>>(HttpMethod.Get, FormattableString.Invariant($"restaurants/near?lat={latitude}&lng={longitude}&radius={radiusMiles}&limit={limit}"));

        public Task<Restaurant> GetRestaurantAsync(long restaurantId) =>
            Send<Restaurant>(HttpMethod.Get, $"restaurants/{restaurantId}");

        public Task<Menu> GetMenuAsync(long restaurantId) =>
            Send<Menu>(HttpMethod.Get, $"restaurants/{restaurantId}/menu");

        public Task NotifyWhenOrderingAvailableAsync(long restaurantId, string emailAddress) =>
            Send<object>(HttpMethod.Post, $"restaurants/{restaurantId}/notify", new { emailAddress });

        public Task<Basket> CreateBasketAsync(long restaurantId) =>
            Send<Basket>(HttpMethod.Post, "baskets", new { restaurantId });

        public Task<Basket> GetBasketAsync(string basketId) =>
            Send<Basket>(HttpMethod.Get, $"baskets/{E(basketId)}");

        public Task<Basket> AddProductAsync(string basketId, BasketProductRequest product) =>
            Send<Basket>(HttpMethod.Post, $"baskets/{E(basketId)}/products", product);

        public Task<Basket> UpdateProductAsync(string basketId, long basketProductId, BasketProductRequest product) =>
            Send<Basket>(HttpMethod.Put, $"baskets/{E(basketId)}/products/{basketProductId}", product);

        public Task<Basket> RemoveProductAsync(string basketId, long basketProductId) =>
            Send<Basket>(HttpMethod.Delete, $"baskets/{E(basketId)}/products/{basketProductId}");

        public Task<Basket> SetDeliveryModeAsync(string basketId, DeliveryMode mode) =>
            Send<Basket>(HttpMethod.Put, $"baskets/{E(basketId)}/deliverymode", new { deliveryMode = mode });

        public Task<Basket> SetTimeWantedAsync(string basketId, TimeMode mode, DateTime? timeWanted) =>
            Send<Basket>(HttpMethod.Put, $"baskets/{E(basketId)}/timewanted", new { timeMode = mode, timeWanted });

        public Task<Basket> SetDeliveryAddressAsync(string basketId, DeliveryAddress address) =>
            Send<Basket>(HttpMethod.Put, $"baskets/{E(basketId)}/deliveryaddress", address);

        public Task<Basket> ApplyCouponAsync(string basketId, string couponCode) =>
            Send<Basket>(HttpMethod.Put, $"baskets/{E(basketId)}/coupon", new { couponCode });

        public Task<Basket> RemoveCouponAsync(string basketId) =>
            Send<Basket>(HttpMethod.Delete, $"baskets/{E(basketId)}/coupon");

        public Task<Basket> SetTipAsync(string basketId, decimal amount) =>
            Send<Basket>(HttpMethod.Put, $"baskets/{E(basketId)}/tip", new { amount });

        public Task<Basket> ApplyRewardAsync(string basketId, string reference) =>
            Send<Basket>(HttpMethod.Post, $"baskets/{E(basketId)}/rewards", new { reference });

        public Task<Basket> RemoveRewardAsync(string basketId, string reference) =>
            Send<Basket>(HttpMethod.Delete, $"baskets/{E(basketId)}/rewards/{E(reference)}");

        public Task<Basket> SetCustomFieldAsync(string basketId, long fieldId, string value) =>
            Send<Basket>(HttpMethod.Put, $"baskets/{E(basketId)}/customfields/{fieldId}", new { value });

        public Task<Basket> TransferBasketAsync(string basketId, long restaurantId) =>
            Send<Basket>(HttpMethod.Post, $"baskets/{E(basketId)}/transfer", new { restaurantId });

        public Task<IList<Product>> GetUpsellsAsync(string basketId) =>
            Send<IList<Product>>(HttpMethod.Get, $"baskets/{E(basketId)}/upsells");

        public Task<IList<LoyaltyReward>> GetBasketRewardsAsync(string basketId) =>
            Send<IList<LoyaltyReward>>(HttpMethod.Get, $"baskets/{E(basketId)}/rewards");

        public Task<OrderStatus> SubmitOrderAsync(string basketId, SubmitOrderRequest request) =>
            Send<OrderStatus>(HttpMethod.Post, $"baskets/{E(basketId)}/submit", request);

        public Task<GiftCardBalance> GetGiftCardBalanceAsync(string cardNumber, string pin) =>
            Send<GiftCardBalance>(HttpMethod.Post, "giftcards/balance", new { cardNumber, pin });

        public Task<OrderStatus> GetOrderAsync(string orderId) =>
            Send<OrderStatus>(HttpMethod.Get, $"orders/{E(orderId)}");

        public Task<OrderStatus> CancelOrderAsync(string orderId) =>
            Send<OrderStatus>(HttpMethod.Post, $"orders/{E(orderId)}/cancel");

        public Task<OrderStatus> CheckInAsync(string orderId, CheckInRequest request) =>
            Send<OrderStatus>(HttpMethod.Post, $"orders/{E(orderId)}/checkin", request);

        public Task<Basket> ReorderAsync(string orderId) =>
            Send<Basket>(HttpMethod.Post, $"orders/{E(orderId)}/reorder");

        public Task<User> CreateAccountFromOrderAsync(string orderId, string password) =>
            Send<User>(HttpMethod.Post, $"orders/{E(orderId)}/account", new { password });

        public Task<User> CreateUserAsync(CreateUserRequest request) =>
            Send<User>(HttpMethod.Post, "users", request);

        public Task<User> SignInAsync(string emailAddress, string password) =>
            Send<User>(HttpMethod.Post, "users/signin", new { emailAddress, password });

        public Task ForgotPasswordAsync(string emailAddress) =>
            Send<object>(HttpMethod.Post, "users/forgotpassword", new { emailAddress });

        public Task<User> GetUserAsync() =>
            Send<User>(HttpMethod.Get, "users/me");

        public Task<User> UpdateUserAsync(User details) =>
            Send<User>(HttpMethod.Put, "users/me", details);

        public Task ChangePasswordAsync(string currentPassword, string newPassword) =>
            Send<object>(HttpMethod.Post, "users/me/password", new { currentPassword, newPassword });

        public Task<ContactOptions> GetContactOptionsAsync() =>
            Send<ContactOptions>(HttpMethod.Get, "users/me/contactoptions");

        public Task<ContactOptions> UpdateContactOptionsAsync(ContactOptions options) =>
            Send<ContactOptions>(HttpMethod.Put, "users/me/contactoptions", options);

        public Task<IList<DeliveryAddress>> GetDeliveryAddressesAsync() =>
            Send<IList<DeliveryAddress>>(HttpMethod.Get, "users/me/deliveryaddresses");

        public Task<DeliveryAddress> AddDeliveryAddressAsync(DeliveryAddress address) =>
            Send<DeliveryAddress>(HttpMethod.Post, "users/me/deliveryaddresses", address);

        public Task DeleteDeliveryAddressAsync(long addressId) =>
            Send<object>(HttpMethod.Delete, $"users/me/deliveryaddresses/{addressId}");

        public Task<IList<BillingAccount>> GetBillingAccountsAsync() =>
            Send<IList<BillingAccount>>(HttpMethod.Get, "users/me/billingaccounts");

        public Task DeleteBillingAccountAsync(long billingAccountId) =>
            Send<object>(HttpMethod.Delete, $"users/me/billingaccounts/{billingAccountId}");

        public Task<IList<OrderStatus>> GetRecentOrdersAsync() =>
            Send<IList<OrderStatus>>(HttpMethod.Get, "users/me/recentorders");

        public Task<IList<Favorite>> GetFavoritesAsync() =>
            Send<IList<Favorite>>(HttpMethod.Get, "users/me/favorites");

        public Task<Favorite> SaveFavoriteAsync(string orderId, string name) =>
            Send<Favorite>(HttpMethod.Post, "users/me/favorites", new { orderId, name });

        public Task DeleteFavoriteAsync(long favoriteId) =>
            Send<object>(HttpMethod.Delete, $"users/me/favorites/{favoriteId}");

        public Task<Basket> CreateBasketFromFavoriteAsync(long favoriteId) =>
            Send<Basket>(HttpMethod.Post, $"users/me/favorites/{favoriteId}/basket");

        public Task<IList<LoyaltyReward>> GetOffersAsync() =>
            Send<IList<LoyaltyReward>>(HttpMethod.Get, "users/me/offers");

        public Task<IList<Restaurant>> GetFavoriteLocationsAsync() =>
            Send<IList<Restaurant>>(HttpMethod.Get, "users/me/favoritelocations");

        public Task AddFavoriteLocationAsync(long restaurantId) =>
            Send<object>(HttpMethod.Put, $"users/me/favoritelocations/{restaurantId}");

        public Task RemoveFavoriteLocationAsync(long restaurantId) =>
            Send<object>(HttpMethod.Delete, $"users/me/favoritelocations/{restaurantId}");

        public Task SubmitFeedbackAsync(FeedbackSubmission feedback) =>
            Send<object>(HttpMethod.Post, "feedback", feedback);

        public string GetExternalLoginUrl(string provider, string returnUri) =>
            new Uri(_http.BaseAddress, $"external/login?provider={E(provider)}&redirect_uri={E(returnUri)}").ToString();

        private static string E(string value) => Uri.EscapeDataString(value ?? string.Empty);

        private async Task<T> Send<T>(HttpMethod method, string path, object body = null)
        {
            using (var request = new HttpRequestMessage(method, path))
            {
                if (!string.IsNullOrEmpty(AuthToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AuthToken);
                }
                if (body != null)
                {
                    var json = JsonSerializer.Serialize(body, body.GetType(), OloJson.Options);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                HttpResponseMessage response;
                try
                {
                    response = await _http.SendAsync(request).ConfigureAwait(false);
                }
                catch (HttpRequestException e)
                {
                    throw new OloApiException("The ordering server could not be reached: " + e.Message, 0);
                }

                using (response)
                {
                    var text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new OloApiException(ReadMessage(text) ?? response.ReasonPhrase ?? "Request failed", response.StatusCode);
                    }
                    if (typeof(T) == typeof(object) || string.IsNullOrWhiteSpace(text))
                    {
                        return default(T);
                    }
                    return JsonSerializer.Deserialize<T>(text, OloJson.Options);
                }
            }
        }

        private static string ReadMessage(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                using (var document = JsonDocument.Parse(text))
                {
                    if (document.RootElement.ValueKind == JsonValueKind.Object
                        && document.RootElement.TryGetProperty("message", out var message)
                        && message.ValueKind == JsonValueKind.String)
                    {
                        return message.GetString();
                    }
                }
            }
            catch (JsonException)
            {
            }
            return text;
        }
    }
}
