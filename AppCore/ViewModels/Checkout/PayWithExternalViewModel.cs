using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Part of the total paid through an external payment provider.
    /// </summary>
    public class PayWithExternalViewModel : PaymentOptionViewModelBase
    {
        protected override PaymentType PaymentType => PaymentType.External;
    }
}
