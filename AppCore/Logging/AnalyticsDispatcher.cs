/*
 * Sends each log call to a snapshot of the engine list taken for that call. The IoC-registered
 * engine goes first unless it is this dispatcher or is already in the list. A failing engine is
 * logged as a warning, and the other engines still receive the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using OloApiClient.Entities;

namespace AppCore.Logging
{
    /// <summary>
    /// Hands every analytics event to the IAnalyticsEngine registered in IoC.
    /// </summary>
    public class AnalyticsDispatcher : IAnalyticsDispatcher
    {
        private readonly object _lock = new object();
        private readonly List<IAnalyticsEngine> _engines = new List<IAnalyticsEngine>();

        public void LogAddItemToBasket(Basket currentBasket, long productId) => Dispatch(engine => engine.LogAddItemToBasket(currentBasket, productId));

        public void LogEvent(string category, string action, string label, decimal? value = null)
        {
            Dispatch(engine => engine.LogEvent(category, action, label, value));
        }

        public void LogScreenHit(string name) => Dispatch(engine => engine.LogScreenHit(name));
        public void LogTransaction(OrderStatus order, Basket basket, Restaurant restaurant) => Dispatch(engine => engine.LogTransaction(order, basket, restaurant));

        private IList<IAnalyticsEngine> Engines
        {
            get
            {
                List<IAnalyticsEngine> engines;
                lock (_lock)
                {
                    // Copied under the lock so that dispatching runs without holding it.
                    engines = _engines.ToList();
                }

                // Resolved on every event, so an engine registered later is picked up. The check
                // against this keeps a dispatcher that is registered as the engine from calling
                // itself.
                if (Mvx.TryResolve<IAnalyticsEngine>(out var registered) && registered != null && registered != this && !engines.Contains(registered))
                {
                    engines.Insert(0, registered);
                }

                return engines;
            }
        }

        private void Dispatch(Action<IAnalyticsEngine> log)
        {
            foreach (var engine in Engines)
            {
                try
                {
                    log(engine);
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the exception stops here and never reaches the
                    // caller.
                    Mvx.Warning("Analytics engine {0} failed: {1}", engine.GetType().Name, ex.Message);
                }
            }
        }
    }
}
