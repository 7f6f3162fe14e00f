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
    /// <summary>The order review: summary, totals, tip and payments, and placing the order.</summary>
    public class PlaceOrderViewModel : CheckoutViewModelBase
    {
        private static readonly CultureInfo Money = CultureInfo.GetCultureInfo("en-US");

        public PlaceOrderViewModel()
        {
            SetTipCommand = CreateSyncCommand(() => ShowViewModel<CheckoutTipViewModel>());
            SelectPaymentCommand = CreateSyncCommand(() => ShowViewModel<PaymentOptionsViewModel>());
            PlaceOrderCommand = CreateCommand(PlaceOrderAsync);
            Subscribe<StateChangedMessage>(message =>
            {
                if (message.PropertyName == nameof(IStateManager.CurrentBasket))
                {
                    RaiseAll();
                }
            });
        }

        public bool IsManualFire => CurrentBasket?.TimeMode == TimeMode.ManualFire;
        public bool IsDispatch => CurrentBasket?.DeliveryMode == DeliveryMode.Dispatch;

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

                return string.Join(", ", payments.Select(p => Describe(p) + " " + p.Amount.ToString("C", Money)));
            }
        }

        public IMvxCommand SetTipCommand { get; }
        public IMvxCommand SelectPaymentCommand { get; }
        public IMvxCommand PlaceOrderCommand { get; }

        protected override Task<bool> LoadAsync()
        {
            if (CurrentBasket == null)
            {
                return Task.FromResult(false);
            }

            if (StateManager.Payments == null)
            {
                StateManager.Payments = new List<PaymentMethod>();
            }

            return Task.FromResult(true);
        }

        public override void OnResume()
        {
            base.OnResume();
            RaiseAll();
        }

        private void RaiseAll()
        {
            RaiseBasketChanged();
            RaisePropertiesChanged(nameof(IsManualFire), nameof(IsDispatch), nameof(AllowsTip), nameof(HandoffDescription),
                nameof(RemainingBalance), nameof(PaymentsDescription));
        }

        private string Describe(PaymentMethod payment)
        {
            switch (payment.Type)
            {
                case PaymentType.CreditCard:
                    return GetText("PaymentOptions_Card") + " " + Last4(payment.CardNumber);
                case PaymentType.GiftCard:
                    return GetText("PaymentOptions_GiftCard") + " " + Last4(payment.GiftCardNumber);
                case PaymentType.PayInStore:
                    return GetText("PaymentOptions_PayInStore");
                case PaymentType.BillingAccount:
                    return GetText("PaymentOptions_SavedAccount");
                default:
                    return GetText("PaymentOptions_External");
            }
        }

        private static string Last4(string number) => string.IsNullOrEmpty(number) || number.Length <= 4 ? number : "..." + number.Substring(number.Length - 4);

        private async Task<int> PlaceOrderAsync()
        {
            var basket = CurrentBasket;
            var payments = StateManager.Payments ?? new List<PaymentMethod>();
            if (!payments.Any())
            {
                ShowPaymentOptions();
                return CommandFailed;
            }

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
                StateManager.LastGuestOrderId = order.Id;
            }

            StateManager.Payments = new List<PaymentMethod>();
            StateManager.CurrentBasket = null;
            ShowViewModelClearingStack<OrderPlacedViewModel>(new { orderId = order.Id });
            return CommandSucceeded;
        }

        private void ShowPaymentOptions() => ShowViewModel<PaymentOptionsViewModel>();
    }
}
