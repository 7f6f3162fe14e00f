/*
 * Produces arrival instructions only for a manual-fire basket or order that is still waiting. The
 * text is empty when the time mode isn't ManualFire, or when the order is checked in or past
 * Received. Otherwise it names the handoff mode and, when known, the place.
 */
using System.Collections.Generic;
using System.Linq;
using AppCore.Extensions;
using AppCore.Localizations;
using MvvmCross.Binding.Combiners;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// What to do on arrival for a manual-fire basket or order at a restaurant: ManualFireInstructions(Order, Restaurant).
    /// </summary>
    public class ManualFireInstructionsValueCombiner : MvxValueCombiner<string>
    {
        protected override bool TryGetValue(IList<object> values, out string value)
        {
            value = string.Empty;
            if (ValueCombinerHelpers.FindTimeMode(values) != TimeMode.ManualFire)
            {
                return true;
            }

            // With no order among the values, as for a basket, the waiting check is skipped and
            // the instructions show.
            var order = values.OfType<OrderStatus>().FirstOrDefault();
            if (order != null && (order.IsCheckedIn || order.Status != OrderState.Received))
            {
                return true;
            }

            var restaurant = values.OfType<Restaurant>().FirstOrDefault();
            var language = AppLanguageBinder.Current;
            // Pickup wording is used when no handoff mode is found.
            var mode = ValueCombinerHelpers.FindDeliveryMode(values) ?? DeliveryMode.Pickup;
            // The restaurant's name is preferred over the one stored on the order. With neither,
            // the text without a place is chosen.
            var place = restaurant?.Name ?? order?.RestaurantName;
            value = string.IsNullOrEmpty(place)
                ? language.GetText("ManualFire_Instructions", mode.GetFriendlyDescription(language, restaurant))
                : language.GetText("ManualFire_InstructionsAt", mode.GetFriendlyDescription(language, restaurant), place);
            // Every path returns true, so the binding shows the empty string rather than a
            // fallback.
            return true;
        }
    }
}
