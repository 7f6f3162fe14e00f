/*
 * Backs the order review: the basket's handoff text, tip availability, remaining balance and a
 * one-line summary of the payments. It also submits the order with those payments. Its properties
 * read the state manager directly, so they are raised together on resume and whenever the current
 * basket changes. Placing the order with no payment opens the payment list instead. A successful
 * submit records the order and replaces the navigation stack with the confirmation screen.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Extensions;
using AppCore.Messaging.Messages;
using AppCore.Services;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The order review: summary, totals, tip and payments, and placing the order.
    /// </summary>
    public class PlaceOrderViewModel : CheckoutViewModelBase
    {
        /// <summary>
        /// Amounts are shown as US currency whatever the device culture is, so 12.5 shows as
        /// "$12.50".
        /// </summary>
        private static readonly CultureInfo Money = CultureInfo.GetCultureInfo("en-US");

        public PlaceOrderViewModel()
        {
            SetTipCommand = CreateSyncCommand(() => ShowViewModel<CheckoutTipViewModel>());
            SelectPaymentCommand = CreateSyncCommand(() => ShowViewModel<PaymentOptionsViewModel>());
            PlaceOrderCommand = CreateCommand(PlaceOrderAsync);
            // Other state changes are ignored; only a new basket refreshes the review.
            Subscribe<StateChangedMessage>(message =>
            {
                if (message.PropertyName == nameof(IStateManager.CurrentBasket))
                {
                    RaiseAll();
                }
            });
        }

        /// <summary>
        /// Null until both basket and restaurant are known, because both descriptions need the
        /// restaurant.
        /// </summary>
        public string HandoffDescription => CurrentBasket == null || Restaurant == null
            ? null
            : CurrentBasket.DeliveryMode.GetFriendlyDescription(Language, Restaurant) + ", " + CurrentBasket.GetFriendlyTimeDescription(Language, Restaurant);

        public bool AllowsTip => CurrentBasket?.AllowsTip ?? false;
        public decimal RemainingBalance => PaymentOptionsBuilder.RemainingBalance(StateManager);

        public string PaymentsDescription
        {
            get
            {
                var payments = StateManager?.Payments ?? new List<PaymentMethod>();
                if (!payments.Any())
                {
                    return GetText("PlaceOrder_NoPayment");
                }

                // Each entry is the payment's label from Describe followed by its amount, such as
                // a card label ending "6789" and then "$10.00".
                return string.Join(", ", payments.Select(p => Describe(p) + " " + p.Amount.ToString("C", Money)));
            }
        }

        public IMvxCommand SetTipCommand { get; }
        public IMvxCommand SelectPaymentCommand { get; }
        public IMvxCommand PlaceOrderCommand { get; }

        protected override Task<bool> LoadAsync() => Task.FromResult(CurrentBasket != null);

        public override void OnResume()
        {
            base.OnResume();
            RaiseAll();
        }

        private void RaiseAll()
        {
            RaiseBasketChanged();
            RaisePropertiesChanged(nameof(AllowsTip), nameof(HandoffDescription),
                nameof(RemainingBalance), nameof(PaymentsDescription));
        }

        private string Describe(PaymentMethod payment)
        {
            switch (payment.Type)
            {
                case PaymentType.CreditCard:
                    return PaymentOptionsBuilder.CardDescription(payment.CardNumber, GetText("PaymentOptions_Card"));
                case PaymentType.GiftCard:
                    return PaymentOptionsBuilder.CardDescription(payment.GiftCardNumber, GetText("PaymentOptions_GiftCard"));
                case PaymentType.PayInStore:
                    return GetText("PaymentOptions_PayInStore");
                case PaymentType.BillingAccount:
                    return GetText("PaymentOptions_SavedAccount");
                // External payments and any kind not listed here share this text.
                default:
                    return GetText("PaymentOptions_External");
            }
        }

        private async Task<int> PlaceOrderAsync()
        {
            // The basket is read once, before the await, so the submit and the analytics log use
            // the same basket.
            var basket = CurrentBasket;
            var payments = StateManager.Payments ?? new List<PaymentMethod>();
            if (!payments.Any())
            {
                SelectPaymentCommand.Execute(null);
                return CommandFailed;
            }

            // Sends a copy of the payment list; guest details go only with a guest order.
            var request = new SubmitOrderRequest
            {
                Payments = payments.ToList(),
                Guest = IsUserLoggedIn ? null : StateManager.Guest
            };

            var order = await ApiClient.SubmitOrderAsync(basket.Id, request);
            AnalyticsEngine?.LogTransaction(order, basket, Restaurant);

            StateManager.LastOrder = order;
            if (!IsUserLoggedIn)
            {
                // For a guest, the order id is also stored on its own, besides the order.
                StateManager.LastGuestOrderId = order.Id;
            }

            ShowViewModelClearingStack<OrderPlacedViewModel>(new { orderId = order.Id });
            return CommandSucceeded;
        }
    }
}
