/*
 * Shows the order's payment rows and what is left to pay. The rows are rebuilt from the state
 * manager through PaymentOptionsBuilder on load and on every resume, so changes made by the
 * payment screens it opens appear when those screens close. Saved accounts are fetched once on
 * load, only for a signed-in user, and kept in _accounts for later rebuilds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Adapters.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The payments of the order: saved accounts, added cards, the ways to add one, and what is left to pay.
    /// </summary>
    public class PaymentOptionsViewModel : CheckoutViewModelBase
    {
        private IList<IPaymentOption> _paymentOptions = new List<IPaymentOption>();
        private IList<BillingAccount> _accounts = new List<BillingAccount>();

        public PaymentOptionsViewModel()
        {
            SelectPaymentOptionCommand = CreateSyncCommand<IPaymentOption>(ShowPaymentOption);
            DeleteBillingAccountCommand = CreateCommand<IPaymentOption>(DeleteAsync);
            ContinueCommand = CreateSyncCommand(Continue);
        }

        public IList<IPaymentOption> PaymentOptions
        {
            get { return _paymentOptions; }
            private set { SetProperty(ref _paymentOptions, value); }
        }
        /// <summary>
        /// Recomputed from the state manager on each read; Refresh raises it so bindings pick up
        /// the new value.
        /// </summary>
        public decimal RemainingBalance => PaymentOptionsBuilder.RemainingBalance(StateManager);
        public decimal Total => CurrentBasket?.Total ?? 0m;
        public IMvxCommand SelectPaymentOptionCommand { get; }
        public IMvxCommand DeleteBillingAccountCommand { get; }
        public IMvxCommand ContinueCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            if (CurrentBasket == null)
            {
                return false;
            }

            if (IsUserLoggedIn)
            {
                _accounts = await ApiClient.GetBillingAccountsAsync();
            }

            Refresh();
            return true;
        }

        public override void OnResume()
        {
            base.OnResume();
            Refresh();
        }

        private void Refresh()
        {
            if (StateManager == null)
            {
                return;
            }

            PaymentOptions = PaymentOptionsBuilder.Build(StateManager, _accounts, GetText);
            RaisePropertiesChanged(nameof(RemainingBalance), nameof(Total));
        }

        private async Task<int> DeleteAsync(IPaymentOption option)
        {
            // The row's position is taken before the rebuild and returned as the command's result,
            // or -1 if the option isn't in the list.
            var index = PaymentOptions.IndexOf(option);
            switch (option)
            {
                case PayWithBillingAccountOption account:
                    // Deleting an account on the server also drops it from the cached list and
                    // removes every payment made with it.
                    await ApiClient.DeleteBillingAccountAsync(account.Account.Id);
                    _accounts = _accounts.Where(a => a.Id != account.Account.Id).ToList();
                    StateManager.Payments.RemoveAll(p => p.BillingAccountId == account.Account.Id);
                    break;
                case PaymentMethodOption added:
                    StateManager.Payments.Remove(added.Payment);
                    break;
            }

            // Rows of other kinds reach this point with nothing removed.
            Refresh();
            return index;
        }

        private void Continue() => CloseSelf();
    }
}
