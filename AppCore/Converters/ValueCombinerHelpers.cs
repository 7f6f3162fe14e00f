/*
 * Pulls the handoff mode or time mode out of a list of bound values. The first value that is the
 * mode itself, a Basket or an OrderStatus decides the result, and later values are never looked
 * at, so a Basket placed before a DeliveryMode wins.
 */
using System.Collections.Generic;
using System.Linq;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    internal static class ValueCombinerHelpers
    {
        public static DeliveryMode? FindDeliveryMode(IList<object> values)
        {
            foreach (var value in values)
            {
                switch (value)
                {
                    case DeliveryMode mode:
                        return mode;
                    case Basket basket:
                        return basket.DeliveryMode;
                    case OrderStatus order:
                        return order.DeliveryMode;
                }
            }

            // Reached when no value in the list is one of the three types, including when the list
            // is empty.
            return null;
        }

        public static TimeMode? FindTimeMode(IList<object> values)
        {
            foreach (var value in values)
            {
                switch (value)
                {
                    case TimeMode mode:
                        return mode;
                    case Basket basket:
                        return basket.TimeMode;
                    case OrderStatus order:
                        return order.TimeMode;
                }
            }

            return null;
        }
    }
}
