using System;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>A row of the payment options list: a payment already added to the order, a saved account, or a way to add a
    /// new payment.</summary>
    public interface IPaymentOption
    {
        string Description { get; }


        string AmountText { get; }



        Type ViewModelType { get; }
    }
}
