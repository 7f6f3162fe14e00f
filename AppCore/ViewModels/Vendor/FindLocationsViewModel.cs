using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// Finding a restaurant to start an order from (or to move the basket to).
    /// </summary>
    public class FindLocationsViewModel : FindLocationsViewModelBase
    {
        public void Init(OrderMode mode = OrderMode.Carryout, bool transferBasket = false)
        {
            Mode = mode;
            IsTransferringBasket = transferBasket;
        }
    }
}
