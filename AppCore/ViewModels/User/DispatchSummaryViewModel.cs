/*
 * Shows one delivery order's state as text. LoadAsync and RefreshCommand both fetch the order by
 * the id that Init stored. The Order setter then raises the two derived texts, but only when the
 * order actually changed.
 */
using System.Globalization;
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// A delivery order's summary: status, estimated delivery time and address.
    /// </summary>
    public class DispatchSummaryViewModel : ViewModelBase
    {
        private string _orderId;
        private OrderStatus _order;

        public DispatchSummaryViewModel() => RefreshCommand = CreateCommand(RefreshAsync);

        public OrderStatus Order
        {
            get { return _order; }
            private set
            {
                if (SetProperty(ref _order, value))
                {
                    RaisePropertiesChanged(nameof(EstimatedDeliveryText), nameof(StatusText));
                }
            }
        }

        /// <summary>
        /// The resource key is built from the enum name, for example DeliveryState_Unknown. The
        /// text is null while no order is loaded.
        /// </summary>
        public string StatusText => Order == null ? null : GetText("DeliveryState_" + Order.DeliveryState);
        /// <summary>
        /// The time is always formatted in US style, for example 14:05 becomes "2:05 PM". The text
        /// is null when there is no order or no estimate.
        /// </summary>
        public string EstimatedDeliveryText => Order?.EstimatedDeliveryTime?.ToString("h:mm tt", CultureInfo.GetCultureInfo("en-US"));
        public IMvxCommand RefreshCommand { get; }

        public void Init(string orderId) => _orderId = orderId;

        protected override async Task<bool> LoadAsync()
        {
            Order = await ApiClient.GetOrderAsync(_orderId);
            return true;
        }

        private async Task<int> RefreshAsync()
        {
            Order = await ApiClient.GetOrderAsync(_orderId);
            return CommandSucceeded;
        }
    }
}
