using System;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// A saved card or account of the signed-in user; it carries an amount once chosen.
    /// </summary>
    public class PayWithBillingAccountOption : PaymentMethodOption
    {
        public PayWithBillingAccountOption(BillingAccount account, PaymentMethod payment, Type viewModelType)
            : base(account.Description, payment, viewModelType)
        {
            Account = account;
        }

        public BillingAccount Account { get; }
    }
}
