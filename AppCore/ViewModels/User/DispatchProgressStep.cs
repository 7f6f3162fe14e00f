namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The three steps of a delivery's tracker.
    /// </summary>
    public enum DispatchProgressStep
    {
        Prepare,
        Pickup,
        Delivery
    }
}
