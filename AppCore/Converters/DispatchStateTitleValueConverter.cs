/*
 * Gives a tracker step's localized title. Only Prepare can be cancelled, and it then takes the
 * cancelled title.
 */
using AppCore.Localizations;
using AppCore.ViewModels.User;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// A tracker step's title: "Preparing", "Picked up", "Delivered" (or "Cancelled").
    /// </summary>
    public class DispatchStateTitleValueConverter : DispatchStateConverterBase
    {
        protected override object ConvertStep(DispatchStatusViewModel viewModel, DispatchProgressStep step, OrderStatus order)
        {
            var language = viewModel?.Language ?? AppLanguageBinder.Current;
            // The key comes from the enum name, so Pickup reads DispatchStatus_PickupTitle, and
            // renaming a member needs a matching resource key.
            return DispatchSteps.GetState(order, step) == DispatchStepState.Cancelled
                ? language.GetText("DispatchStatus_CancelledTitle")
                : language.GetText("DispatchStatus_" + step + "Title");
        }
    }
}
