using OloApiClient.Entities;

namespace AppCore.Logging
{
    /// <summary>
    /// An analytics back end (the platform registers one).
    /// </summary>
    public interface IAnalyticsEngine
    {
        void LogAddItemToBasket(Basket currentBasket, long productId);
        void LogEvent(string category, string action, string label, decimal? value = null);
        void LogScreenHit(string name);
        void LogTransaction(OrderStatus order, Basket basket, Restaurant restaurant);
    }
}
