/*
 * Follows one delivery order's status. LoadAsync and UpdateStatusCommand both fetch the order by
 * the id that Init stored, and both pass it to SetOrder, which publishes Order, the derived
 * DeliveryState and a refresh counter. OnResume runs the update on every return to the screen
 * after the first showing, which loading already covers. Init must run before loading, because
 * every fetch uses _orderId.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>The tracker of a delivery order (preparing, out for delivery, delivered), following the server's status (read
    /// on every return to the screen and by UpdateStatusCommand).</summary>
    public class DispatchStatusViewModel : ViewModelBase
    {
        private string _orderId;
        private OrderStatus _order;
        /// <summary>
        /// Goes up by one on every fetch, even when the state is unchanged, so a view can watch
        /// this one property to redraw the tracker after each refresh.
        /// </summary>
        private int _dispatchStatusUpdated;
        private bool _shownOnce;

        public DispatchStatusViewModel()
        {
            UpdateStatusCommand = CreateCommand(UpdateStatusAsync);
            // The summary screen gets the same order id and fetches the order on its own.
            SummaryCommand = CreateSyncCommand(() => ShowViewModel<DispatchSummaryViewModel>(new { orderId = _orderId }));
        }

        public OrderStatus Order
        {
            get { return _order; }
            private set { SetProperty(ref _order, value); }
        }
        /// <summary>
        /// Until the first fetch has finished, Order is null and this reads Unknown.
        /// </summary>
        public DeliveryState DeliveryState => Order?.DeliveryState ?? DeliveryState.Unknown;
        public int DispatchStatusUpdated
        {
            get { return _dispatchStatusUpdated; }
            private set { SetProperty(ref _dispatchStatusUpdated, value); }
        }
        public IMvxCommand UpdateStatusCommand { get; }
        public IMvxCommand SummaryCommand { get; }

        public void Init(string orderId) => _orderId = orderId;

        protected override async Task<bool> LoadAsync()
        {
            SetOrder(await ApiClient.GetOrderAsync(_orderId));
            return true;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The first resume comes with the initial load, so only later returns fetch again.
            if (_shownOnce)
            {
                UpdateStatusCommand.Execute();
            }

            _shownOnce = true;
        }

        private async Task<int> UpdateStatusAsync()
        {
            SetOrder(await ApiClient.GetOrderAsync(_orderId));
            return CommandSucceeded;
        }

        private void SetOrder(OrderStatus order)
        {
            Order = order;
            // DeliveryState is computed from Order, so setting Order does not notify it and it
            // must be raised here.
            RaisePropertyChanged(nameof(DeliveryState));
            DispatchStatusUpdated++;
        }
    }
}
