// Stand-in for the ordering API server's accounts: sign-in tokens, details, addresses, saved payments, favourites, loyalty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using OloApiClient.Entities;

namespace ApiServer
{
    public partial class Store
    {
        internal class FavoriteRecord
        {
            public Favorite Favorite;
            public List<BasketProductRequest> Lines;
        }

        private void SeedUser(UserRecord user)
        {
            user.Id = user.Id == 0 ? NextId() : user.Id;
            user.Country = user.Country ?? "US";
            user.ContactOptions = user.ContactOptions ?? new ContactOptions();
            foreach (var offer in user.Offers)
            {
                offer.IsOffer = true;
            }
            _users[user.Id] = user;
            _nextId = Math.Max(_nextId, user.Id);
            foreach (var address in user.DeliveryAddresses.Where(a => a.Id == 0))
            {
                address.Id = NextId();
            }
            foreach (var account in user.BillingAccounts.Where(a => a.Id == 0))
            {
                account.Id = NextId();
            }
            foreach (var past in user.PastOrders)
            {
                var basket = NewBasket(FindRestaurant(past.RestaurantId), past.Products);
                basket.Basket.DeliveryMode = past.DeliveryMode;
                var placed = Now.AddDays(-past.DaysAgo);
                Recompute(basket);
                basket.Submitted = true;
                _baskets.Remove(basket.Basket.Id);
                var order = CreateOrder(basket, user, null, new List<PaymentMethod>(), placed);
                order.ReadyTime = placed.AddMinutes(order.LeadMinutes);
                order.Order.IsCheckedIn = true;
            }
            foreach (var fave in user.Favorites)
            {
                var basket = NewBasket(FindRestaurant(fave.RestaurantId), fave.Products);
                _baskets.Remove(basket.Basket.Id);
                user.SavedFavorites.Add(new FavoriteRecord
                {
                    Favorite = new Favorite
                    {
                        Id = NextId(),
                        Name = fave.Name,
                        RestaurantId = fave.RestaurantId,
                        RestaurantName = FindRestaurant(fave.RestaurantId).Name,
                        DeliveryMode = fave.DeliveryMode,
                        Products = basket.Basket.Products
                    },
                    Lines = fave.Products
                });
            }
        }

        private UserRecord OptionalUser(string token)
        {
            if (string.IsNullOrEmpty(token) || !_tokens.TryGetValue(token, out var userId))
            {
                return null;
            }
            return _users.TryGetValue(userId, out var user) ? user : null;
        }

        private UserRecord RequireUser(string token)
        {
            return OptionalUser(token) ?? throw ApiError.Unauthorized();
        }

        private UserRecord FindUserByEmail(string email)
        {
            return _users.Values.FirstOrDefault(u => string.Equals(u.EmailAddress, email?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private string IssueToken(UserRecord user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            _tokens[token] = user.Id;
            return token;
        }

        private static User ToUser(UserRecord user, string token)
        {
            return new User
            {
                Id = user.Id,
                FirstName = user.FirstName,
                LastName = user.LastName,
                EmailAddress = user.EmailAddress,
                PhoneNumber = user.PhoneNumber,
                Country = user.Country,
                AuthToken = token,
                IsExternal = user.Password == null,
                LoyaltyPoints = user.LoyaltyPoints
            };
        }

        private static void CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < 6)
            {
                throw ApiError.BadRequest("The password must have at least 6 characters.");
            }
        }

        private UserRecord AddUser(string firstName, string lastName, string email, string password, string phone, string country)
        {
            if (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName))
            {
                throw ApiError.BadRequest("Please enter your first and last name.");
            }
            if (!IsEmail(email))
            {
                throw ApiError.BadRequest("Please enter a valid e-mail address.");
            }
            if (FindUserByEmail(email) != null)
            {
                throw ApiError.BadRequest("An account with this e-mail address already exists.");
            }
            CheckPassword(password);
            var user = new UserRecord
            {
                Id = NextId(),
                FirstName = firstName.Trim(),
                LastName = lastName.Trim(),
                EmailAddress = email.Trim(),
                Password = password,
                PhoneNumber = phone,
                Country = string.IsNullOrEmpty(country) ? "US" : country
            };
            _users[user.Id] = user;
            return user;
        }

        public User CreateUser(CreateUserRequest request)
        {
            lock (_lock)
            {
                if (request == null)
                {
                    throw ApiError.BadRequest("Please fill in the form.");
                }
                var user = AddUser(request.FirstName, request.LastName, request.EmailAddress, request.Password, request.PhoneNumber, request.Country);
                user.ContactOptions.EmailOptIn = request.EmailOptIn;
                return ToUser(user, IssueToken(user));
            }
        }

        public User SignIn(string email, string password)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                {
                    throw ApiError.BadRequest("Please enter your e-mail address and password.");
                }
                var user = FindUserByEmail(email);
                if (user == null || user.Password == null || user.Password != password)
                {
                    throw new ApiError(401, "The e-mail address or password is not correct.");
                }
                return ToUser(user, IssueToken(user));
            }
        }

        /// <summary>
        /// The external provider's sign-in: a new token for the user linked to the provider, or null.
        /// </summary>
        public string ExternalSignIn(string provider, string email)
        {
            lock (_lock)
            {
                var user = _users.Values.FirstOrDefault(u => u.ExternalProvider != null
                    && string.Equals(u.ExternalProvider, provider, StringComparison.OrdinalIgnoreCase)
                    && (string.IsNullOrEmpty(email) || string.Equals(u.EmailAddress, email, StringComparison.OrdinalIgnoreCase)));
                return user == null ? null : IssueToken(user);
            }
        }

        public void ForgotPassword(string email)
        {
            lock (_lock)
            {
                if (!IsEmail(email))
                {
                    throw ApiError.BadRequest("Please enter a valid e-mail address.");
                }
                if (FindUserByEmail(email) == null)
                {
                    throw ApiError.NotFound("No account uses this e-mail address.");
                }
                PasswordResetRequests.Add(email.Trim());
            }
        }

        public User GetUser(string token)
        {
            lock (_lock)
            {
                return ToUser(RequireUser(token), token);
            }
        }

        public User UpdateUser(string token, User details)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                if (details == null || string.IsNullOrWhiteSpace(details.FirstName) || string.IsNullOrWhiteSpace(details.LastName))
                {
                    throw ApiError.BadRequest("Please enter your first and last name.");
                }
                if (!IsEmail(details.EmailAddress))
                {
                    throw ApiError.BadRequest("Please enter a valid e-mail address.");
                }
                var other = FindUserByEmail(details.EmailAddress);
                if (other != null && other != user)
                {
                    throw ApiError.BadRequest("An account with this e-mail address already exists.");
                }
                user.FirstName = details.FirstName.Trim();
                user.LastName = details.LastName.Trim();
                user.EmailAddress = details.EmailAddress.Trim();
                if (details.PhoneNumber != null)
                {
                    user.PhoneNumber = details.PhoneNumber;
                }
                if (!string.IsNullOrEmpty(details.Country))
                {
                    user.Country = details.Country;
                }
                return ToUser(user, token);
            }
        }

        public void ChangePassword(string token, string currentPassword, string newPassword)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                if (user.Password == null)
                {
                    throw ApiError.BadRequest("This account signs in through another service and has no password.");
                }
                if (user.Password != currentPassword)
                {
                    throw ApiError.BadRequest("The current password is not correct.");
                }
                CheckPassword(newPassword);
                user.Password = newPassword;
            }
        }

        public ContactOptions GetContactOptions(string token)
        {
            lock (_lock)
            {
                return Clone(RequireUser(token).ContactOptions);
            }
        }

        public ContactOptions UpdateContactOptions(string token, ContactOptions options)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                user.ContactOptions = Clone(options ?? new ContactOptions());
                return Clone(user.ContactOptions);
            }
        }

        public List<DeliveryAddress> GetDeliveryAddresses(string token)
        {
            lock (_lock)
            {
                return Clone(RequireUser(token).DeliveryAddresses);
            }
        }

        public DeliveryAddress AddDeliveryAddress(string token, DeliveryAddress address)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                CheckAddress(address);
                var saved = Clone(address);
                saved.Id = NextId();
                if (saved.IsDefault || user.DeliveryAddresses.Count == 0)
                {
                    user.DeliveryAddresses.ForEach(a => a.IsDefault = false);
                    saved.IsDefault = true;
                }
                user.DeliveryAddresses.Add(saved);
                return Clone(saved);
            }
        }

        private static void CheckAddress(DeliveryAddress address)
        {
            if (address == null || string.IsNullOrWhiteSpace(address.StreetAddress))
            {
                throw ApiError.BadRequest("Please enter a street address.");
            }
            if (string.IsNullOrWhiteSpace(address.City))
            {
                throw ApiError.BadRequest("Please enter a city.");
            }
            if (string.IsNullOrWhiteSpace(address.ZipCode) || address.ZipCode.Trim().Length != 5 || !address.ZipCode.Trim().All(char.IsDigit))
            {
                throw ApiError.BadRequest("Please enter a valid 5-digit ZIP code.");
            }
        }

        public void DeleteDeliveryAddress(string token, long id)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                if (user.DeliveryAddresses.RemoveAll(a => a.Id == id) == 0)
                {
                    throw ApiError.NotFound("Delivery address not found.");
                }
            }
        }

        public List<BillingAccount> GetBillingAccounts(string token)
        {
            lock (_lock)
            {
                return RequireUser(token).BillingAccounts.Select(ToBillingAccount).ToList();
            }
        }

        private BillingAccount ToBillingAccount(BillingAccountSeed account)
        {
            return new BillingAccount
            {
                Id = account.Id,
                Description = account.Description,
                AccountType = account.AccountType,
                CardType = account.CardType,
                CardSuffix = account.CardSuffix,
                Expiration = account.Expiration,
                Balance = account.GiftCardNumber != null && _giftCards.TryGetValue(account.GiftCardNumber, out var card) ? card.Balance : account.Balance,
                IsDefault = account.IsDefault,
                Removable = account.Removable
            };
        }

        public void DeleteBillingAccount(string token, long id)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                var account = user.BillingAccounts.FirstOrDefault(a => a.Id == id) ?? throw ApiError.NotFound("Payment method not found.");
                if (!account.Removable)
                {
                    throw ApiError.BadRequest("This payment method cannot be removed.");
                }
                user.BillingAccounts.Remove(account);
            }
        }

        public List<OrderStatus> GetRecentOrders(string token)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                return user.OrderIds.Select(id => _orders[id])
                    .OrderByDescending(o => o.Order.TimePlaced)
                    .Take(10)
                    .Select(o => Refresh(o))
                    .ToList();
            }
        }

        public List<Favorite> GetFavorites(string token)
        {
            lock (_lock)
            {
                return RequireUser(token).SavedFavorites.Select(f => Clone(f.Favorite)).ToList();
            }
        }

        public Favorite SaveFavorite(string token, string orderId, string name)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                var order = FindOrder(orderId);
                if (order.UserId != user.Id)
                {
                    throw ApiError.NotFound("Order not found.");
                }
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw ApiError.BadRequest("Please enter a name for this favorite.");
                }
                if (user.SavedFavorites.Any(f => string.Equals(f.Favorite.Name, name.Trim(), StringComparison.OrdinalIgnoreCase)))
                {
                    throw ApiError.BadRequest("A favorite with this name already exists.");
                }
                var record = new FavoriteRecord
                {
                    Favorite = new Favorite
                    {
                        Id = NextId(),
                        Name = name.Trim(),
                        RestaurantId = order.Restaurant.Id,
                        RestaurantName = order.Restaurant.Name,
                        DeliveryMode = order.Order.DeliveryMode,
                        Products = Clone(order.Order.Products)
                    },
                    Lines = Clone(order.Lines)
                };
                user.SavedFavorites.Add(record);
                return Clone(record.Favorite);
            }
        }

        public void DeleteFavorite(string token, long id)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                if (user.SavedFavorites.RemoveAll(f => f.Favorite.Id == id) == 0)
                {
                    throw ApiError.NotFound("Favorite not found.");
                }
            }
        }

        public Basket BasketFromFavorite(string token, long id)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                var favorite = user.SavedFavorites.FirstOrDefault(f => f.Favorite.Id == id) ?? throw ApiError.NotFound("Favorite not found.");
                return BasketFromLines(favorite.Favorite.RestaurantId, favorite.Lines, favorite.Favorite.DeliveryMode);
            }
        }

        public List<LoyaltyReward> GetRewards(string token)
        {
            lock (_lock)
            {
                return Clone(RequireUser(token).Rewards);
            }
        }

        public List<LoyaltyReward> GetOffers(string token)
        {
            lock (_lock)
            {
                return Clone(RequireUser(token).Offers);
            }
        }

        public List<Restaurant> GetFavoriteLocations(string token)
        {
            lock (_lock)
            {
                return RequireUser(token).FavoriteLocationIds.Where(_restaurants.ContainsKey).Select(id => Clone(_restaurants[id])).ToList();
            }
        }

        public void AddFavoriteLocation(string token, long restaurantId)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                FindRestaurant(restaurantId);
                if (!user.FavoriteLocationIds.Contains(restaurantId))
                {
                    user.FavoriteLocationIds.Add(restaurantId);
                }
            }
        }

        public void RemoveFavoriteLocation(string token, long restaurantId)
        {
            lock (_lock)
            {
                RequireUser(token).FavoriteLocationIds.Remove(restaurantId);
            }
        }
    }
}
