using System.Collections.Generic;
using System.Linq;
using AppCore.Extensions;
using MvvmCross.Binding.Combiners;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// The name of the handoff mode of a basket or order (or of a DeliveryMode value) at a restaurant:
    /// DeliveryModeDescription(CurrentBasket, Restaurant).
    /// </summary>
    public class DeliveryModeDescriptionValueCombiner : MvxValueCombiner<string>
    {
        protected override bool TryGetValue(IList<object> values, out string value)
        {
            var restaurant = values.OfType<Restaurant>().FirstOrDefault();
            var mode = ValueCombinerHelpers.FindDeliveryMode(values);
            value = mode.HasValue ? mode.Value.GetFriendlyDescription(restaurant) : string.Empty;
            return true;
        }
    }
}
