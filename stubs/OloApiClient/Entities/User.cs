// Stand-in for the ordering API client library's user entities (OloApiClient.Entities).
using System;
using System.Collections.Generic;

namespace OloApiClient.Entities
{
    public class User
    {
        public long Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// Set on sign-in and account creation; sent on calls that need a user.
        /// </summary>
        public string AuthToken { get; set; }
        /// <summary>
        /// Signed in through an external provider only (no password).
        /// </summary>
        public bool IsExternal { get; set; }
        public int LoyaltyPoints { get; set; }
    }

    public class CreateUserRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public string Country { get; set; }
        public bool EmailOptIn { get; set; }
    }

    public class ContactOptions
    {
        public bool EmailOptIn { get; set; }
        public bool SmsOptIn { get; set; }
        public bool OrderStatusSms { get; set; }
    }

    public class BillingAccount
    {
        public long Id { get; set; }
        /// <summary>
        /// E.g. "Visa ending in 1111".
        /// </summary>
        public string Description { get; set; }
        public PaymentType AccountType { get; set; }
        public string CardType { get; set; }
        public string CardSuffix { get; set; }
        public string Expiration { get; set; }
        public decimal? Balance { get; set; }
        public bool IsDefault { get; set; }
        public bool Removable { get; set; } = true;
    }

    /// <summary>
    /// An order saved under a name, to be ordered again.
    /// </summary>
    public class Favorite
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long RestaurantId { get; set; }
        public string RestaurantName { get; set; }
        public List<BasketProduct> Products { get; set; } = new List<BasketProduct>();
        public DeliveryMode DeliveryMode { get; set; }
    }

    /// <summary>
    /// A loyalty reward or an offer the user can apply to a basket.
    /// </summary>
    public class LoyaltyReward
    {
        public string Reference { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public decimal Amount { get; set; }
        public int Quantity { get; set; } = 1;
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// True for an offer, false for a loyalty reward.
        /// </summary>
        public bool IsOffer { get; set; }
        /// <summary>
        /// Set in the rewards for a basket: whether it is applied to it.
        /// </summary>
        public bool Applied { get; set; }
    }
}
