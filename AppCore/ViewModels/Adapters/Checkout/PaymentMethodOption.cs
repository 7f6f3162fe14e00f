/*
 * Shows a payment of the order as a list row: the amount comes from the payment, is zero when the
 * payment or its amount is missing, and prints only when positive.
 */
using System;
using System.Globalization;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// A payment option backed by a payment of the order (possibly with no amount yet).
    /// </summary>
    public abstract class PaymentMethodOption : MvxNotifyPropertyChanged, IPaymentOption
    {
        protected PaymentMethodOption(string description, PaymentMethod payment, Type viewModelType)
        {
            Description = description;
            Payment = payment;
            ViewModelType = viewModelType;
        }

        public string Description { get; }
        public PaymentMethod Payment { get; }
        public decimal Amount => Payment?.Amount ?? 0m;
        /// <summary>
        /// Formatted as US dollars whatever the device culture, e.g. 12.5 gives $12.50.
        /// </summary>
        public string AmountText => Amount > 0 ? Amount.ToString("C", CultureInfo.GetCultureInfo("en-US")) : string.Empty;
        public Type ViewModelType { get; }
        public override string ToString() => Description;
    }
}
