/*
 * Picks the image for one tracker step from the state DispatchSteps computes. Completed, current
 * and cancelled each get their own icon, and Inactive or any other state gets the inactive one.
 */
using AppCore.ViewModels.User;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// The icon of a tracker step: "state_completed.png", "state_current.png", "state_inactive.png" or "state_cancel.png".
    /// </summary>
    public class DispatchStateIconPathValueConverter : DispatchStateConverterBase
    {
        protected override object ConvertStep(DispatchStatusViewModel viewModel, DispatchProgressStep step, OrderStatus order)
        {
            switch (step)
            {
                case DispatchProgressStep.Pickup:
                    return ConvertForPickupStep(viewModel);
                case DispatchProgressStep.Delivery:
                    return ConvertForDeliveryStep(viewModel);
                // Any step other than Pickup or Delivery is drawn as Prepare.
                default:
                    return ConvertForPrepareStep(viewModel);
            }
        }

        /// <summary>
        /// Each step goes through its own virtual method, so a subclass can change one step's icon
        /// alone. All three read the view model's Order and ignore the order argument.
        /// </summary>
        protected virtual object ConvertForPrepareStep(DispatchStatusViewModel viewModel) => IconPath(viewModel, DispatchProgressStep.Prepare);
        protected virtual object ConvertForPickupStep(DispatchStatusViewModel viewModel) => IconPath(viewModel, DispatchProgressStep.Pickup);
        protected virtual object ConvertForDeliveryStep(DispatchStatusViewModel viewModel) => IconPath(viewModel, DispatchProgressStep.Delivery);

        private static string IconPath(DispatchStatusViewModel viewModel, DispatchProgressStep step)
        {
            // Example: with no view model the order is null, so Prepare shows state_current.png
            // and the later steps show state_inactive.png. For an order out for delivery, Prepare
            // and Pickup show state_completed.png and Delivery shows state_current.png.
            switch (DispatchSteps.GetState(viewModel?.Order, step))
            {
                case DispatchStepState.Completed:
                    return "state_completed.png";
                case DispatchStepState.Current:
                    return "state_current.png";
                case DispatchStepState.Cancelled:
                    return "state_cancel.png";
                default:
                    return "state_inactive.png";
            }
        }
    }
}
