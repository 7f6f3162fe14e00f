/*
 * Builds the rows of the payment list from the state manager's payments, the signed-in user's
 * saved accounts and the payment kinds the current restaurant accepts. It also provides the
 * remaining balance and the short card label that other screens reuse. Rows come in a fixed order:
 * saved accounts, then payments added without an account, then rows that open a screen to add one.
 * A null restaurant is treated as accepting every kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.Services;
using AppCore.ViewModels.Adapters.Checkout;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>The rows of a payment options list: the payments added to the order, the user's saved accounts, and the ways
    /// to add a payment the restaurant accepts.</summary>
    public static class PaymentOptionsBuilder
    {
        public static IList<IPaymentOption> Build(IStateManager state, IList<BillingAccount> accounts, Func<string, string> text)
        {
            var payments = state.Payments ?? new List<PaymentMethod>();
            var restaurant = state.CurrentRestaurant;
            var options = new List<IPaymentOption>();

            foreach (var account in accounts ?? new List<BillingAccount>())
            {
                // Each saved-account row carries the payment made with that account, or null when
                // the account isn't used yet.
                var payment = payments.FirstOrDefault(p => p.BillingAccountId == account.Id);
                options.Add(new PayWithBillingAccountOption(account, payment, typeof(PayWithBillingAccountViewModel)));
            }

            // Payments tied to an account were already shown with their account above. Kinds
            // without a case here get no row.
            foreach (var payment in payments.Where(p => p.BillingAccountId == null))
            {
                switch (payment.Type)
                {
                    case PaymentType.CreditCard:
                        options.Add(new PayWithNewCreditCardAccountOption(CardDescription(payment.CardNumber, text("PaymentOptions_Card")), payment, typeof(PayWithNewCreditCardViewModel)));
                        break;
                    case PaymentType.GiftCard:
                        options.Add(new PayWithNewGiftCardAccountOption(CardDescription(payment.GiftCardNumber, text("PaymentOptions_GiftCard")), payment, typeof(PayWithNewGiftCardViewModel)));
                        break;
                    case PaymentType.PayInStore:
                        options.Add(new AppliedPaymentOption(text("PaymentOptions_PayInStore"), payment, typeof(PayWithPayInStoreViewModel)));
                        break;
                    case PaymentType.External:
                        options.Add(new AppliedPaymentOption(text("PaymentOptions_External"), payment, typeof(PayWithExternalViewModel)));
                        break;
                }
            }

            // Card and gift card rows stay offered however many exist. The pay-in-store and
            // external rows disappear once such a payment is in the order.
            options.Add(new PaymentOption(text("PaymentOptions_AddCreditCard"), typeof(PayWithNewCreditCardViewModel)));
            if (restaurant == null || restaurant.AcceptsGiftCards)
            {
                options.Add(new PaymentOption(text("PaymentOptions_AddGiftCard"), typeof(PayWithNewGiftCardViewModel)));
            }

            if ((restaurant == null || restaurant.AcceptsPayInStore) && !payments.Any(p => p.Type == PaymentType.PayInStore))
            {
                options.Add(new PaymentOption(text("PaymentOptions_PayInStore"), typeof(PayWithPayInStoreViewModel)));
            }

            if ((restaurant == null || restaurant.AcceptsExternalPayments) && !payments.Any(p => p.Type == PaymentType.External))
            {
                options.Add(new PaymentOption(text("PaymentOptions_External"), typeof(PayWithExternalViewModel)));
            }

            return options;
        }

        public static decimal RemainingBalance(IStateManager state)
        {
            var total = state.CurrentBasket?.Total ?? 0m;
            var paid = (state.Payments ?? new List<PaymentMethod>()).Sum(p => p.Amount);
            // Never negative: a total of 20 with 25 paid gives 0. Having no basket counts as a
            // total of 0.
            return Math.Max(0m, total - paid);
        }

        public static string CardDescription(string number, string kind)
        {
            var digits = number ?? string.Empty;
            // Keeps the last four characters: "123456789" with "Card" gives "Card 6789". A shorter
            // number is used whole, and null becomes empty.
            var suffix = digits.Length > 4 ? digits.Substring(digits.Length - 4) : digits;
            return kind + " " + suffix;
        }
    }
}
