namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Which tab of the order setup's address part shows: the saved addresses or a new one.
    /// </summary>
    public enum DeliveryAddressViewType
    {
        HomeView,
        EnterDeliveryAddress
    }
}
