/*
 * Generic converter that picks one of two values parsed from the binding parameter according to a
 * bound bool.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace AppCoreUI.Droid.Binding {
    
    /// <summary>
    /// True => Param One, False => Param Two
    /// </summary>
    public class BooleanToParameterizedTypeValueConverter<T> : MvxValueConverter<bool, T> {
        private Func<object, T> _getParameter;

        public BooleanToParameterizedTypeValueConverter(Func<object, T> getParameter) {
            _getParameter = getParameter;
        }

        protected override T Convert(bool value, Type targetType, object parameter, CultureInfo culture) {
            if (_getParameter == null)
                return default(T);

            // The parameter must have at least two comma-separated parts, and parts are not
            // trimmed. For example, "Red, Blue" passes "Red" for true and " Blue" for false
            // through the parsing function.
            string[] conversionParams = parameter.ToString().Split(new [] { "," }, StringSplitOptions.None);
            T trueParam = _getParameter(conversionParams[0]);
            T falseParam = _getParameter(conversionParams[1]);

            return value == false ? falseParam : trueParam;
        }
    }
}
