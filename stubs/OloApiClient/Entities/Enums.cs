// Stand-in for the ordering API client library's enumerations (OloApiClient.Entities).
namespace OloApiClient.Entities
{
    /// <summary>
    /// How the customer receives the order (handoff mode).
    /// </summary>
    public enum DeliveryMode
    {
        Pickup,
        Curbside,
        DriveThru,
        WaitToBeSeated,
        Delivery,
        Dispatch
    }

    /// <summary>
    /// When the order is wanted.
    /// </summary>
    public enum TimeMode
    {
        Asap,
        AdvancedOrder,
        ManualFire
    }

    /// <summary>
    /// How a basket is ordered: online through the app, or ahead for carryout/delivery.
    /// </summary>
    public enum OrderMode
    {
        Online,
        OrderAhead,
        Carryout,
        Delivery
    }

    /// <summary>
    /// State of a placed order. Received: placed and waiting to be started (or to be checked in).
    /// </summary>
    public enum OrderState
    {
        Unknown,
        Received,
        InProgress,
        Completed,
        Cancelled
    }

    /// <summary>
    /// Steps of a delivery carried out by a dispatch service.
    /// </summary>
    public enum DeliveryState
    {
        Unknown,
        Preparing,
        OutForDelivery,
        Delivered,
        Cancelled
    }

    /// <summary>
    /// Which opening hours a restaurant calendar lists; pickup follows Business, dispatch follows Delivery.
    /// </summary>
    public enum CalendarType
    {
        Unknown,
        Business,
        Delivery,
        Curbside,
        DriveThru,
        DineIn
    }

    /// <summary>
    /// Kind of a payment at submit.
    /// </summary>
    public enum PaymentType
    {
        CreditCard,
        GiftCard,
        BillingAccount,
        PayInStore,
        External
    }
}
