using System;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// A pay-in-store or external payment added to the order.
    /// </summary>
    public class AppliedPaymentOption : PaymentMethodOption
    {
        public AppliedPaymentOption(string description, PaymentMethod payment, Type viewModelType)
            : base(description, payment, viewModelType)
        {
        }
    }
}
