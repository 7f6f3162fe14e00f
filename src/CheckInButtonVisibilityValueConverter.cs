using AppCore.Converters;
using OloApiClient.Entities;

namespace AppCoreUI.Droid
{
    /// <summary>
    /// Converts a OrderStatus object to either Visibility.Visible or Visibility.Gone.
    /// The values are determined by using a parameter.
    /// </summary>
    public class CheckInButtonVisibilityValueConverter : VisibilityValueConverter
    {
        /// <summary>
        /// Visible only for a received order that is not wait-to-be-seated; value must be a
        /// non-null OrderStatus or the cast throws.
        /// </summary>
        protected override bool IsATrueValue(object value, object parameter, bool defaultValue)
        {
            OrderStatus orderStatus = (OrderStatus)value;

            return orderStatus.Status == OrderState.Received && orderStatus.DeliveryMode != DeliveryMode.WaitToBeSeated;
        }
    }
}
