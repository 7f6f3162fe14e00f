using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Adapters.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>The tip (suggested percentages or a custom amount) and the payment options on one screen.</summary>
    public class CheckoutTipViewModel : CheckoutViewModelBase
    {
        private decimal _tip;
        private IList<IPaymentOption> _paymentOptions = new List<IPaymentOption>();
        private IList<BillingAccount> _accounts = new List<BillingAccount>();
        private string _paymentsSignature;

        public CheckoutTipViewModel()
        {
            SelectPaymentOptionCommand = CreateSyncCommand<IPaymentOption>(option =>
            {
                if (option != null)
                {
                    var accountId = (option as PayWithBillingAccountOption)?.Account.Id ?? 0L;
                    ShowViewModel(option.ViewModelType, new { billingAccountId = accountId });
                }
            });
            ContinueCommand = CreateCommand(ContinueAsync);
        }

        public decimal Tip { get => _tip; set => SetProperty(ref _tip, value); }
        public IList<IPaymentOption> PaymentOptions { get => _paymentOptions; private set => SetProperty(ref _paymentOptions, value); }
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

            if (StateManager.Payments == null)
            {
                StateManager.Payments = new List<PaymentMethod>();
            }

            PaymentOptions = PaymentOptionsBuilder.Build(StateManager, _accounts, GetText);
            _paymentsSignature = PaymentsSignature();
            return true;
        }

        public override void OnResume()
        {
            base.OnResume();
            var signature = PaymentsSignature();
            if (StateManager?.Payments != null && signature != _paymentsSignature)
            {
                _paymentsSignature = signature;
                PaymentOptions = PaymentOptionsBuilder.Build(StateManager, _accounts, GetText);
            }
        }

        private string PaymentsSignature() => string.Join(";", (StateManager?.Payments ?? new List<PaymentMethod>()).Select(p => p.Type + ":" + p.Amount));

        private async Task<int> ContinueAsync()
        {
            var basket = await ApiClient.SetTipAsync(CurrentBasket.Id, Tip < 0 ? 0 : Tip);
            StateManager.CurrentBasket = basket;
            CloseSelf();
            return CommandSucceeded;
        }
    }
}
