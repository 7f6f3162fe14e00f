using AppCore.Converters;
using OloApiClient.Entities;

namespace AppCoreUI.Droid
{
    /// <summary>
    /// Converts a OrderStatus object to either Visibility.Visible or Visibility.Gone.
    /// The values are determined by using a parameter.
    /// </summary>
    public class ReadyAtVisibilityValueConverter : VisibilityValueConverter
    {
        /// <summary>
        /// The value must be an OrderState; every state except Received shows the ready-at time.
        /// </summary>
        protected override bool IsATrueValue(object value, object parameter, bool defaultValue)
        {
            return (OrderState)value != OrderState.Received;
        }
    }
}
