using System;
using AppCore.ViewModels.User;

namespace AppCore.Converters
{
    /// <summary>
    /// A tracker step's detail line shows once the step is reached (parameter: Tuple of the view model and the step).
    /// </summary>
    public class DispatchStateSubtitleVisibilityValueConverter : VisibilityValueConverter
    {
        protected override bool IsATrueValue(object value, object parameter, bool defaultValue)
        {
            if (parameter is Tuple<DispatchStatusViewModel, DispatchProgressStep> step)
            {
                return DispatchSteps.GetState(step.Item1?.Order, step.Item2) != DispatchStepState.Inactive;
            }

            return defaultValue;
        }
    }
}
