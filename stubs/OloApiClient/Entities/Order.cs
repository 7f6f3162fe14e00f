// Stand-in for the ordering API client library's order and payment entities (OloApiClient.Entities).
using System;
using System.Collections.Generic;

namespace OloApiClient.Entities
{
    public class OrderStatus
    {
        /// <summary>
        /// Order id used in the API's order routes.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Order number shown to the customer.
        /// </summary>
        public string OloId { get; set; }
        public long RestaurantId { get; set; }
        public string RestaurantName { get; set; }
        public OrderState Status { get; set; }
        public DeliveryMode DeliveryMode { get; set; }
        public TimeMode TimeMode { get; set; }
        public DateTime TimePlaced { get; set; }
        /// <summary>
        /// Null while a manual-fire order waits for check-in.
        /// </summary>
        public DateTime? ReadyTime { get; set; }
        public List<BasketProduct> Products { get; set; } = new List<BasketProduct>();
        public DeliveryAddress DeliveryAddress { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal SalesTax { get; set; }
        public decimal CustomerHandoffCharge { get; set; }
        public decimal Tip { get; set; }
        public decimal Total { get; set; }
        public bool CanCancel { get; set; }
        public bool IsCheckedIn { get; set; }
        public DeliveryState DeliveryState { get; set; }
        public DateTime? EstimatedDeliveryTime { get; set; }
        public bool IsGuestOrder { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerFirstName { get; set; }
        public string CustomerLastName { get; set; }
    }

    public class PaymentMethod
    {
        public PaymentType Type { get; set; }
        public decimal Amount { get; set; }
        public string CardNumber { get; set; }
        public int ExpiryMonth { get; set; }
        public int ExpiryYear { get; set; }
        public string Cvv { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// Keep the new card as a billing account of the signed-in user.
        /// </summary>
        public bool SaveOnFile { get; set; }
        public string GiftCardNumber { get; set; }
        public string Pin { get; set; }
        public long? BillingAccountId { get; set; }
    }

    public class GuestInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class SubmitOrderRequest
    {
        public List<PaymentMethod> Payments { get; set; } = new List<PaymentMethod>();
        /// <summary>
        /// Required when no user is signed in.
        /// </summary>
        public GuestInfo Guest { get; set; }
    }

    public class CheckInRequest
    {
        public DeliveryMode DeliveryMode { get; set; }
        public List<CustomFieldValue> Fields { get; set; } = new List<CustomFieldValue>();
    }

    public class GiftCardBalance
    {
        public string CardNumber { get; set; }
        public decimal Balance { get; set; }
    }

    public class FeedbackSubmission
    {
        /// <summary>
        /// "App", "Food", "Service" or "Other".
        /// </summary>
        public string Target { get; set; }
        /// <summary>
        /// "Compliment", "Issue", "Question" or "Suggestion".
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// "General" or "Specific".
        /// </summary>
        public string Context { get; set; }
        public string Text { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
        public long? RestaurantId { get; set; }
        public string OrderId { get; set; }
    }
}
