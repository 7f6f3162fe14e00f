using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Part of the total paid at the restaurant.
    /// </summary>
    public class PayWithPayInStoreViewModel : PaymentOptionViewModelBase
    {
        public string Description => GetText("PaymentOptions_PayInStore");
        protected override PaymentType PaymentType => PaymentType.PayInStore;
    }
}
