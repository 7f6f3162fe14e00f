using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>Part of the total paid at the restaurant.</summary>
    public class PayWithPayInStoreViewModel : PaymentOptionViewModelBase
    {
        protected override PaymentType PaymentType => PaymentType.PayInStore;
    }
}
