/*
 * Lists the signed-in user's recent orders. Rows open the order details, and the check-in button
 * opens the handoff choices screen. The list is loaded once by LoadAsync, then reloaded through
 * ReloadAsync on each return to the screen after the first, so a finished check-in shows up.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The signed-in user's recent orders; a row opens the order, its button checks in.
    /// </summary>
    public class RecentOrdersViewModel : ViewModelBase
    {
        private bool _noRecents;
        private bool _shownOnce;

        public RecentOrdersViewModel()
        {
            ViewOrderCommand = CreateSyncCommand<OrderStatus>(order =>
            {
                if (order != null)
                {
                    ShowViewModel<OrderDetailsViewModel>(new { orderId = order.Id });
                }
            });
            ManualFireOrderCommand = CreateSyncCommand<OrderStatus>(order =>
            {
                if (order != null)
                {
                    // The origin is this class's name, handed to the handoff screen along with the
                    // order id.
                    ShowViewModel<ManualFireHandoffChoicesViewModel>(new { orderId = order.Id, origin = nameof(RecentOrdersViewModel) });
                }
            });
        }

        public MvxObservableCollection<OrderStatus> RecentOrders { get; } = new MvxObservableCollection<OrderStatus>();

        public bool NoRecents
        {
            get { return _noRecents; }
            private set { SetProperty(ref _noRecents, value); }
        }

        public IMvxCommand ViewOrderCommand { get; }
        public IMvxCommand ManualFireOrderCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            await ReloadAsync();
            return true;
        }

        /// <summary>
        /// Coming back (e.g. from a check-in) reads the orders again.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // The first resume comes with the initial load, so only later returns reload.
            if (_shownOnce)
            {
                // OnResume cannot be awaited, so the reload runs inside RunSafeAsync without being
                // awaited.
                _ = RunSafeAsync(async () => { await ReloadAsync(); return CommandSucceeded; });
            }

            _shownOnce = true;
        }

        private async Task ReloadAsync()
        {
            // When signed out, the list is left as it is, and NoRecents still follows its count.
            if (IsUserLoggedIn)
            {
                RecentOrders.ReplaceWith(await ApiClient.GetRecentOrdersAsync());
            }

            NoRecents = RecentOrders.Count == 0;
        }
    }
}
