using System;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// A way to add a payment (new card, gift card, pay in store, external): choosing it opens its screen.
    /// </summary>
    public class PaymentOption : MvxNotifyPropertyChanged, IPaymentOption
    {
        public PaymentOption(string description, Type viewModelType)
        {
            Description = description;
            ViewModelType = viewModelType;
        }

        public string Description { get; }
        public string AmountText => string.Empty;
        public Type ViewModelType { get; }
        public override string ToString() => Description;
    }
}
