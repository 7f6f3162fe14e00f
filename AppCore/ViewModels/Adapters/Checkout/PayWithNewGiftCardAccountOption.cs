using System;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// A gift card entered for this order.
    /// </summary>
    public class PayWithNewGiftCardAccountOption : PaymentMethodOption
    {
        public PayWithNewGiftCardAccountOption(string description, PaymentMethod payment, Type viewModelType)
            : base(description, payment, viewModelType)
        {
        }
    }
}
