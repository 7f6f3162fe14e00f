/*
 * Turns an order into one status sentence. Describe tests the cases in a fixed priority, and the
 * first match wins: cancelled, finished, waiting for manual-fire check-in, out for delivery, a
 * ready or arrival time, then in progress or received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.Extensions;
using AppCore.Localizations;
using MvvmCross.Binding.Combiners;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// An order's state as the customer reads it: OrderStatus(Order).
    /// </summary>
    public class OrderStatusValueCombiner : MvxValueCombiner<string>
    {
        protected override bool TryGetValue(IList<object> values, out string value)
        {
            var order = values.OfType<OrderStatus>().FirstOrDefault();
            // No order among the bound values gives empty text.
            value = order == null ? string.Empty : Describe(order);
            return true;
        }

        public static string Describe(OrderStatus order)
        {
            var language = AppLanguageBinder.Current;
            // Dispatch and Delivery orders get delivery wording and prefer the delivery estimate
            // over the ready time.
            var delivered = order.DeliveryMode == DeliveryMode.Dispatch || order.DeliveryMode == DeliveryMode.Delivery;
            if (order.Status == OrderState.Cancelled || order.DeliveryState == DeliveryState.Cancelled)
            {
                return language.GetText("OrderStatus_Cancelled");
            }

            // Checked after cancellation, so a cancelled delivery never reads as delivered.
            if (order.Status == OrderState.Completed || order.DeliveryState == DeliveryState.Delivered)
            {
                return language.GetText(delivered ? "OrderStatus_Delivered" : "OrderStatus_Completed");
            }

            // Matches the condition ManualFireInstructionsValueCombiner uses to show its
            // instructions.
            if (order.TimeMode == TimeMode.ManualFire && !order.IsCheckedIn && order.Status == OrderState.Received)
            {
                return language.GetText("OrderStatus_WaitingForCheckIn");
            }

            if (order.DeliveryState == DeliveryState.OutForDelivery)
            {
                return order.EstimatedDeliveryTime.HasValue
                    ? language.GetText("OrderStatus_OutForDeliveryEta", DisplayExtensions.FormatTime(order.EstimatedDeliveryTime.Value))
                    : language.GetText("OrderStatus_OutForDelivery");
            }

            // A delivery order with no estimate falls back to its ready time.
            var time = delivered ? order.EstimatedDeliveryTime ?? order.ReadyTime : order.ReadyTime;
            if (time.HasValue)
            {
                var key = delivered ? "OrderStatus_ArrivingAround" : "OrderStatus_ReadyAt";
                // Compared in local time. Example: a pickup order ready today at 18:15 uses
                // OrderStatus_ReadyAt, while one ready tomorrow uses OrderStatus_ReadyAt_Day with
                // the day and time.
                return DisplayExtensions.ToLocal(time.Value).Date == DateTime.Now.Date
                    ? language.GetText(key, DisplayExtensions.FormatTime(time.Value))
                    : language.GetText(key + "_Day", DisplayExtensions.FormatDay(time.Value), DisplayExtensions.FormatTime(time.Value));
            }

            // Without any time, only InProgress reads as in progress; every other state left here
            // reads as received.
            return order.Status == OrderState.InProgress ? language.GetText("OrderStatus_InProgress") : language.GetText("OrderStatus_Received");
        }
    }
}
