namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The steps of checkout, in order.
    /// </summary>
    public enum CheckoutStep
    {
        Basket,
        Upsell,
        SignIn,
        Phone,
        CustomFields
    }
}
