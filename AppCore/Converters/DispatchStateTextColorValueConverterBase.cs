using AppCore.ViewModels.User;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// A tracker step's text colour: the platform's inactive colour for steps not reached yet, the active colour otherwise.
    /// </summary>
    public abstract class DispatchStateTextColorValueConverterBase : DispatchStateConverterBase
    {
        public abstract object ActiveColor { get; }
        public abstract object InactiveColor { get; }
        protected override object ConvertStep(DispatchStatusViewModel viewModel, DispatchProgressStep step, OrderStatus order) => DispatchSteps.GetState(order, step) == DispatchStepState.Inactive ? InactiveColor : ActiveColor;
    }
}
