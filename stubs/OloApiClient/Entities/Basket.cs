// Stand-in for the ordering API client library's basket entities (OloApiClient.Entities).
using System;
using System.Collections.Generic;

namespace OloApiClient.Entities
{
    public class Basket
    {
        public string Id { get; set; }
        public long RestaurantId { get; set; }
        public OrderMode Mode { get; set; }
        public List<BasketProduct> Products { get; set; } = new List<BasketProduct>();
        public DeliveryMode DeliveryMode { get; set; }
        public TimeMode TimeMode { get; set; }
        /// <summary>
        /// Null for ASAP and manual fire.
        /// </summary>
        public DateTime? TimeWanted { get; set; }
        public DateTime EarliestReadyTime { get; set; }
        public DeliveryAddress DeliveryAddress { get; set; }
        public BasketCoupon Coupon { get; set; }
        public decimal CouponDiscount { get; set; }
        public List<AppliedReward> AppliedRewards { get; set; } = new List<AppliedReward>();
        public List<CustomFieldValue> CustomFields { get; set; } = new List<CustomFieldValue>();
        public decimal SubTotal { get; set; }
        /// <summary>
        /// Coupon and reward discounts together.
        /// </summary>
        public decimal Discount { get; set; }
        public decimal SalesTax { get; set; }
        public decimal CustomerHandoffCharge { get; set; }
        public decimal Tip { get; set; }
        public decimal Total { get; set; }
        public bool AllowsTip { get; set; }
        public decimal SuggestedTipPercentage { get; set; }
        public decimal SuggestedTipAmount { get; set; }
    }

    public class BasketProduct
    {
        /// <summary>
        /// Line id within the basket.
        /// </summary>
        public long Id { get; set; }
        public long ProductId { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Price of one product without options.
        /// </summary>
        public decimal BaseCost { get; set; }
        /// <summary>
        /// (BaseCost + chosen options) × Quantity.
        /// </summary>
        public decimal TotalCost { get; set; }
        public string SpecialInstructions { get; set; }
        public List<BasketChoice> Choices { get; set; } = new List<BasketChoice>();
    }

    public class BasketChoice
    {
        public long OptionId { get; set; }
        public string Name { get; set; }
        public decimal Cost { get; set; }
        public int Quantity { get; set; } = 1;
    }

    public class BasketCoupon
    {
        public string CouponCode { get; set; }
        public string Description { get; set; }
    }

    public class AppliedReward
    {
        public string Reference { get; set; }
        public string Label { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// A product line to add to or replace in a basket.
    /// </summary>
    public class BasketProductRequest
    {
        public long ProductId { get; set; }
        public int Quantity { get; set; } = 1;
        public string SpecialInstructions { get; set; }
        /// <summary>
        /// Chosen options at every nesting level.
        /// </summary>
        public List<BasketChoiceRequest> Choices { get; set; } = new List<BasketChoiceRequest>();
    }

    public class BasketChoiceRequest
    {
        public long OptionId { get; set; }
        public int Quantity { get; set; } = 1;
    }

    public class DeliveryAddress
    {
        public long Id { get; set; }
        public string StreetAddress { get; set; }
        public string Building { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string PhoneNumber { get; set; }
        public string SpecialInstructions { get; set; }
        public bool IsDefault { get; set; }
    }
}
