/*
 * Derives every tracker step's state from one number. Reached turns the order into the index of
 * the furthest step reached, or -1 when the order is cancelled, and GetState compares each step's
 * enum value with it. Steps below that index are completed, the step at it is current (or
 * completed once delivered), and steps above it are inactive. IsComplete colours a connecting line
 * by the state of its later step.
 */
using System;
using AppCore.ViewModels.User;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// The state of each tracker step from the order: preparing (the restaurant makes the order), pickup (the ready
    /// order waits for the driver; done once out for delivery), delivery (on the way; done when delivered). A
    /// cancelled order shows its first step cancelled.
    /// </summary>
    public static class DispatchSteps
    {
        /// <summary>
        /// Uses the device's local clock; the overload that takes now lets a caller fix the time.
        /// </summary>
        public static DispatchStepState GetState(OrderStatus order, DispatchProgressStep step) => GetState(order, step, DateTime.Now);

        public static DispatchStepState GetState(OrderStatus order, DispatchProgressStep step, DateTime now)
        {
            var reached = Reached(order, now);
            if (reached < 0)
            {
                // A cancelled order marks only Prepare as cancelled and leaves the later steps
                // inactive.
                return step == DispatchProgressStep.Prepare ? DispatchStepState.Cancelled : DispatchStepState.Inactive;
            }

            // Relies on Prepare, Pickup and Delivery having ascending enum values.
            var index = (int)step;
            if (index < reached)
            {
                return DispatchStepState.Completed;
            }

            if (index == reached)
            {
                // Delivered is the only case where the furthest step is itself done, so all three
                // steps then read completed.
                return order?.DeliveryState == DeliveryState.Delivered ? DispatchStepState.Completed : DispatchStepState.Current;
            }

            return DispatchStepState.Inactive;
        }

        public static bool IsComplete(OrderStatus order, DispatchStepTransition transition)
        {
            var later = transition == DispatchStepTransition.PrepareToPickup ? DispatchProgressStep.Pickup : DispatchProgressStep.Delivery;
            var state = GetState(order, later);
            return state == DispatchStepState.Current || state == DispatchStepState.Completed;
        }

        private static int Reached(OrderStatus order, DateTime now)
        {
            if (order == null)
            {
                return (int)DispatchProgressStep.Prepare;
            }

            // Cancellation of either the order or the courier wins over every other state.
            if (order.DeliveryState == DeliveryState.Cancelled || order.Status == OrderState.Cancelled)
            {
                return -1;
            }

            switch (order.DeliveryState)
            {
                case DeliveryState.Delivered:
                case DeliveryState.OutForDelivery:
                    return (int)DispatchProgressStep.Delivery;
            }

            // A completed order with no courier state reaches Delivery, so Delivery shows current,
            // not completed.
            if (order.Status == OrderState.Completed)
            {
                return (int)DispatchProgressStep.Delivery;
            }

            // Example: an order ready at 12:30 local time is at Prepare at 12:29 and at Pickup
            // from 12:30. Without a ready time it stays at Prepare.
            var ready = order.ReadyTime.HasValue ? Extensions.DisplayExtensions.ToLocal(order.ReadyTime.Value) : (DateTime?)null;
            return ready.HasValue && ready.Value <= now ? (int)DispatchProgressStep.Pickup : (int)DispatchProgressStep.Prepare;
        }
    }
}
