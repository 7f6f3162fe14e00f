/*
 * Lets the user set a tip on the current basket and pick a payment option, keeping both in the
 * shared state manager. LoadAsync copies the basket's tip into Tip and builds the option list,
 * using saved billing accounts that are fetched only for a signed-in user. The list is rebuilt
 * whenever the state manager reports that Payments changed. Both commands first send the tip to
 * the server through SetTipAsync, then either open the chosen option's screen or close this one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Messaging.Messages;
using AppCore.Services;
using AppCore.ViewModels.Adapters.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The tip (suggested percentages or a custom amount) and the payment options on one screen.
    /// </summary>
    public class CheckoutTipViewModel : CheckoutViewModelBase
    {
        private decimal _tip;
        private IList<IPaymentOption> _paymentOptions = new List<IPaymentOption>();
        /// <summary>
        /// Stays empty for guests, so the option builder then gets no saved accounts.
        /// </summary>
        private IList<BillingAccount> _accounts = new List<BillingAccount>();

        public CheckoutTipViewModel()
        {
            SelectPaymentOptionCommand = CreateCommand<IPaymentOption>(SelectPaymentOptionAsync);
            ContinueCommand = CreateCommand(ContinueAsync);
            // Any change to StateManager.Payments rebuilds the options, but only while a basket
            // exists.
            Subscribe<StateChangedMessage>(message =>
            {
                if (message.PropertyName == nameof(IStateManager.Payments) && CurrentBasket != null)
                {
                    PaymentOptions = PaymentOptionsBuilder.Build(StateManager, _accounts, GetText);
                }
            });
        }

        public decimal Tip
        {
            get { return _tip; }
            set { SetProperty(ref _tip, value); }
        }
        public IList<IPaymentOption> PaymentOptions
        {
            get { return _paymentOptions; }
            private set { SetProperty(ref _paymentOptions, value); }
        }
        public IMvxCommand SelectPaymentOptionCommand { get; }
        public IMvxCommand ContinueCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            if (CurrentBasket == null)
            {
                return false;
            }

            Tip = CurrentBasket.Tip;
            if (IsUserLoggedIn)
            {
                _accounts = await ApiClient.GetBillingAccountsAsync();
            }

            PaymentOptions = PaymentOptionsBuilder.Build(StateManager, _accounts, GetText);
            return true;
        }

        private async Task SelectPaymentOptionAsync(IPaymentOption option)
        {
            // The chosen tip goes on the basket first, which this screen refills from when it shows again.
            await SetTipAsync();
            ShowPaymentOption(option);
        }

        private async Task<int> ContinueAsync()
        {
            await SetTipAsync();
            CloseSelf();
            return CommandSucceeded;
        }

        private async Task SetTipAsync()
        {
            var before = CurrentBasket.Total;
            var payments = StateManager.Payments.ToList();
            // A negative tip is sent as zero, and the server's reply replaces the current basket.
            var basket = await ApiClient.SetTipAsync(CurrentBasket.Id, Tip < 0 ? 0 : Tip);
            StateManager.CurrentBasket = basket;
            // The difference is moved onto the last payment only when the earlier payments added
            // up exactly to the old total. Example: a total of 20.00 paid as 12.00 + 8.00 rises to
            // 23.00 with the tip, so the last payment becomes 11.00. Max keeps that amount from
            // going below zero.
            if (payments.Count > 0 && payments.Sum(p => p.Amount) == before)
            {
                // Payments that covered the total keep covering it.
                var last = payments[payments.Count - 1];
                last.Amount = System.Math.Max(0m, last.Amount + basket.Total - before);
                StateManager.Payments = payments;
            }
        }
    }
}
