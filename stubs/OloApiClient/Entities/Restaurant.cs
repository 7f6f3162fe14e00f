// Stand-in for the ordering API client library's restaurant entities (OloApiClient.Entities).
using System;
using System.Collections.Generic;

namespace OloApiClient.Entities
{
    public class Restaurant
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Telephone { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Miles from the point of a search; 0 when not searched by point.
        /// </summary>
        public double Distance { get; set; }
        /// <summary>
        /// Whether online ordering is open at this restaurant.
        /// </summary>
        public bool IsAvailable { get; set; }
        public string AvailabilityMessage { get; set; }
        public string CustomerFacingMessage { get; set; }
        public List<DeliveryMode> SupportedDeliveryModes { get; set; } = new List<DeliveryMode>();
        public List<TimeMode> SupportedTimeModes { get; set; } = new List<TimeMode>();
        public List<RestaurantCalendar> Calendars { get; set; } = new List<RestaurantCalendar>();
        public decimal TaxRate { get; set; }
        public decimal DeliveryFee { get; set; }
        public decimal MinimumDeliveryOrder { get; set; }
        /// <summary>
        /// Minutes needed to prepare an order (earliest ready time = now + this).
        /// </summary>
        public int LeadTimeMinutes { get; set; }
        /// <summary>
        /// How many days ahead an advance order may be placed.
        /// </summary>
        public int AdvanceOrderDays { get; set; }
        public int? SpecialInstructionsMaxLength { get; set; }
        public bool SupportsLoyalty { get; set; }
        public bool SupportsCoupons { get; set; }
        public bool SupportsTip { get; set; }
        public bool SupportsBasketTransfers { get; set; }
        public bool SupportsGuestOrdering { get; set; }
        public decimal SuggestedTipPercentage { get; set; }
        /// <summary>
        /// Attributes the location filter offers (e.g. "Wi-Fi", "Drive-thru").
        /// </summary>
        public List<string> Attributes { get; set; } = new List<string>();
        /// <summary>
        /// Fields the customer fills in the basket (brand's custom order fields).
        /// </summary>
        public List<CustomField> CustomFields { get; set; } = new List<CustomField>();
        /// <summary>
        /// Fields asked at check-in ("I'm here"), per handoff mode.
        /// </summary>
        public List<CustomField> CheckInFields { get; set; } = new List<CustomField>();
        public List<string> AcceptedCardTypes { get; set; } = new List<string>();
        public bool AcceptsGiftCards { get; set; }
        public bool AcceptsPayInStore { get; set; }
        public bool AcceptsExternalPayments { get; set; }
    }

    /// <summary>
    /// Opening hours of one handoff mode (or the business), one range per weekday.
    /// </summary>
    public class RestaurantCalendar
    {
        public CalendarType Type { get; set; }
        public string Label { get; set; }
        public List<CalendarRange> Ranges { get; set; } = new List<CalendarRange>();
    }

    public class CalendarRange
    {
        public DayOfWeek Weekday { get; set; }
        /// <summary>
        /// "HH:mm" local time.
        /// </summary>
        public string Start { get; set; }
        /// <summary>
        /// "HH:mm" local time.
        /// </summary>
        public string End { get; set; }
    }

    /// <summary>
    /// A field the restaurant asks for; Modes empty means every handoff mode.
    /// </summary>
    public class CustomField
    {
        public long Id { get; set; }
        public string Label { get; set; }
        public bool Required { get; set; }
        public int? MaxLength { get; set; }
        public List<DeliveryMode> Modes { get; set; } = new List<DeliveryMode>();
    }

    /// <summary>
    /// A value given for a CustomField.
    /// </summary>
    public class CustomFieldValue
    {
        public long FieldId { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
