using System;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// A new card entered for this order.
    /// </summary>
    public class PayWithNewCreditCardAccountOption : PaymentMethodOption
    {
        public PayWithNewCreditCardAccountOption(string description, PaymentMethod payment, Type viewModelType)
            : base(description, payment, viewModelType)
        {
        }
    }
}
