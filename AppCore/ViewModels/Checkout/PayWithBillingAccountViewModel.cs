/*
 * Loads the saved billing account whose id came through Init and makes the order's payment with
 * it. Opening the same account again edits the payment tied to it rather than adding another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Part of the total paid with a saved card or account of the signed-in user.
    /// </summary>
    public class PayWithBillingAccountViewModel : PaymentOptionViewModelBase
    {
        private BillingAccount _account;
        public BillingAccount Account
        {
            get { return _account; }
            private set { SetProperty(ref _account, value); }
        }
        public string Description => Account?.Description;
        protected override PaymentType PaymentType => PaymentType.BillingAccount;

        protected override async Task<bool> LoadAsync()
        {
            var accounts = await ApiClient.GetBillingAccountsAsync();
            // When the id isn't among the fetched accounts, Account stays null and the load fails
            // below.
            Account = accounts.FirstOrDefault(a => a.Id == BillingAccountId);
            RaisePropertyChanged(nameof(Description));
            // The && short-circuits, so without an account the base load never runs. The base load
            // finds the existing payment and prefills Amount.
            return Account != null && await base.LoadAsync();
        }

        protected override PaymentMethod FindExistingPayment(IList<PaymentMethod> payments) => payments.FirstOrDefault(p => p.BillingAccountId == BillingAccountId);

        protected override void FillPayment(PaymentMethod payment) => payment.BillingAccountId = BillingAccountId;
    }
}
