using System;
using System.Globalization;
using AppCore.ViewModels.User;
using MvvmCross.Platform.Converters;

namespace AppCore.Converters
{
    /// <summary>
    /// The colour of the tracker's line between two steps (parameter: Tuple of the view model and the
    /// DispatchStepTransition): complete once the later step is reached.
    /// </summary>
    public abstract class DispatchStateTransitionColorValueConverterBase : MvxValueConverter
    {
        public abstract object CompleteColor { get; }
        public abstract object IncompleteColor { get; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var transition = parameter as Tuple<DispatchStatusViewModel, DispatchStepTransition>;
            if (transition == null)
            {
                return IncompleteColor;
            }

            return DispatchSteps.IsComplete(transition.Item1?.Order, transition.Item2) ? CompleteColor : IncompleteColor;
        }
    }
}
