/*
 * Shared flow for the screens that add or edit one payment. LoadAsync looks for a payment of this
 * screen's kind already in the order and prefills Amount with its amount or with what is left to
 * pay. AddPaymentCommand checks the amount and runs the subclass's ValidateAsync. It then lets
 * FillPayment copy the subclass's fields, writes the payment list back to the state manager and
 * closes. Subclasses set the kind through PaymentType and adjust lookup, checks and filling
 * through the virtual methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// A screen that adds one payment of a given kind and amount to the order.
    /// </summary>
    public abstract class PaymentOptionViewModelBase : CheckoutViewModelBase
    {
        /// <summary>
        /// Codes returned by the commands on failure, naming the field a view should focus. Each
        /// must differ from CommandSucceeded, because AddPaymentAsync treats only that value as
        /// success.
        /// </summary>
        public const int FocusControl_Amount = 1;
        public const int FocusControl_AmountExceedsBalance = 2;
        public const int FocusControl_CardNumber = 3;
        public const int FocusControl_ExpiryMonth = 4;
        public const int FocusControl_ExpiryYear = 5;
        public const int FocusControl_Cvv = 6;
        public const int FocusControl_ZipCode = 7;
        private decimal _amount;

        protected PaymentOptionViewModelBase() => AddPaymentCommand = CreateCommand(AddPaymentAsync);

        public decimal Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }
        protected PaymentMethod ExistingPayment { get; set; }
        public IMvxCommand AddPaymentCommand { get; }
        protected abstract PaymentType PaymentType { get; }
        protected long BillingAccountId { get; private set; }

        public void Init(long billingAccountId = 0) => BillingAccountId = billingAccountId;

        protected override Task<bool> LoadAsync()
        {
            if (CurrentBasket == null || StateManager == null)
            {
                return Task.FromResult(false);
            }

            ExistingPayment = FindExistingPayment(StateManager.Payments);
            Amount = ExistingPayment != null
                ? ExistingPayment.Amount
                : PaymentOptionsBuilder.RemainingBalance(StateManager);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Matches only payments with no billing account and a kind other than credit card or gift
        /// card, so those two kinds always add a new payment.
        /// </summary>
        protected virtual PaymentMethod FindExistingPayment(IList<PaymentMethod> payments) => payments.FirstOrDefault(p => p.Type == PaymentType && p.BillingAccountId == null && p.Type != PaymentType.CreditCard && p.Type != PaymentType.GiftCard);

        protected virtual Task<int> ValidateAsync() => Task.FromResult(CommandSucceeded);

        protected virtual void FillPayment(PaymentMethod payment)
        {
        }

        protected virtual async Task<int> AddPaymentAsync()
        {
            if (Amount <= 0)
            {
                return Fail("PaymentOptions_AmountRequired", FocusControl_Amount);
            }

            // Leaves out the payment being edited so its old amount isn't counted twice. With a
            // total of 30 and other payments of 18, at most 12 is allowed.
            var otherPayments = StateManager.Payments.Where(p => p != ExistingPayment).Sum(p => p.Amount);
            if (Amount > CurrentBasket.Total - otherPayments)
            {
                return Fail("PaymentOptions_AmountTooLarge", FocusControl_AmountExceedsBalance);
            }

            var invalid = await ValidateAsync();
            if (invalid != CommandSucceeded)
            {
                return invalid;
            }

            var payment = ExistingPayment ?? new PaymentMethod { Type = PaymentType };
            payment.Amount = Amount;
            FillPayment(payment);
            // Works on a copy and assigns it back. An edited payment was already changed in place
            // and is already in the list.
            var payments = StateManager.Payments.ToList();
            if (ExistingPayment == null)
            {
                payments.Add(payment);
            }

            StateManager.Payments = payments;

            CloseSelf();
            return CommandSucceeded;
        }
    }
}
