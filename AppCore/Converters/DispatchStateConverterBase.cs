using System;
using System.Globalization;
using AppCore.ViewModels.User;
using MvvmCross.Platform.Converters;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// Base of the tracker converters: the bound value only signals a new status; the parameter, a Tuple of the
    /// view model and the step, says which step to convert for.
    /// </summary>
    public abstract class DispatchStateConverterBase : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Tuple<DispatchStatusViewModel, DispatchProgressStep> step)
            {
                return ConvertStep(step.Item1, step.Item2, step.Item1?.Order);
            }

            return ConvertStep(null, DispatchProgressStep.Prepare, null);
        }

        protected abstract object ConvertStep(DispatchStatusViewModel viewModel, DispatchProgressStep step, OrderStatus order);
    }
}
