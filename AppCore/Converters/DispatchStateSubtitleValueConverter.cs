/*
 * Builds the localized detail line under one tracker step. A step not reached gets no text, and a
 * cancelled step gets a cancellation note. Otherwise the step gets its current or completed text.
 * Prepare and Delivery switch to a text that includes a time while they are current and the order
 * carries a ready time or delivery estimate.
 */
using AppCore.Extensions;
using AppCore.Localizations;
using AppCore.ViewModels.User;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// A tracker step's detail line (estimated times).
    /// </summary>
    public class DispatchStateSubtitleValueConverter : DispatchStateConverterBase
    {
        protected override object ConvertStep(DispatchStatusViewModel viewModel, DispatchProgressStep step, OrderStatus order)
        {
            // Falls back to the app-wide language when there is no view model.
            var language = viewModel?.Language ?? AppLanguageBinder.Current;
            var state = DispatchSteps.GetState(order, step);
            switch (state)
            {
                case DispatchStepState.Inactive:
                    return string.Empty;
                case DispatchStepState.Cancelled:
                    return language.GetText("DispatchStatus_CancelledSubtitle");
            }

            // Past the switch the state is Current or Completed; a delivered order's Delivery step
            // arrives here as Completed.
            var current = state == DispatchStepState.Current;
            switch (step)
            {
                case DispatchProgressStep.Prepare:
                    // The ready time is shown only while preparing is under way. A completed
                    // Prepare step uses the generic text even if a ready time exists.
                    if (current && order?.ReadyTime != null)
                    {
                        return language.GetText("DispatchStatus_PrepareSubtitle_ReadyAround", DisplayExtensions.FormatTime(order.ReadyTime.Value));
                    }

                    return language.GetText(current ? "DispatchStatus_PrepareSubtitle_Current" : "DispatchStatus_PrepareSubtitle_Completed");
                case DispatchProgressStep.Pickup:
                    return language.GetText(current ? "DispatchStatus_PickupSubtitle_Current" : "DispatchStatus_PickupSubtitle_Completed");
                // Delivery and any unlisted step value take this branch.
                default:
                    if (current && order?.EstimatedDeliveryTime != null)
                    {
                        return language.GetText("DispatchStatus_DeliverySubtitle_Eta", DisplayExtensions.FormatTime(order.EstimatedDeliveryTime.Value));
                    }

                    return language.GetText(current ? "DispatchStatus_DeliverySubtitle_Current" : "DispatchStatus_DeliverySubtitle_Completed");
            }
        }
    }
}
