using System;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// A row of the payment options list: a payment already added to the order, a saved account,
    /// or a way to add a new payment.
    /// </summary>
    public interface IPaymentOption
    {
        string Description { get; }

        /// <summary>
        /// The amount put on this option, e.g. "$12.50"; empty when none.
        /// </summary>
        string AmountDescription { get; }

        /// <summary>
        /// Same as <see cref="AmountDescription"/>.
        /// </summary>
        string AmountText { get; }

        decimal Amount { get; }

        /// <summary>
        /// Whether the option carries part of the order's total.
        /// </summary>
        bool IsApplied { get; }

        /// <summary>
        /// The view model that asks for this option's details and amount.
        /// </summary>
        Type ViewModelType { get; }
    }
}
