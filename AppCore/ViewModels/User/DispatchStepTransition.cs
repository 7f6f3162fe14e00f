namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The bars between the delivery tracker's steps.
    /// </summary>
    public enum DispatchStepTransition
    {
        PrepareToPickup,
        PickupToDelivery
    }
}
