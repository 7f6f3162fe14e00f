/*
 * Builds a restaurant's details block as lines joined by newlines, and adds each line only when it
 * has content, so an empty section leaves no blank line. Handoff mode names come from the display
 * extensions' friendly descriptions. Amenity names pass through as stored. The availability line
 * depends on the brand configuration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppCore.Configuration;
using AppCore.Extensions;
using AppCore.Localizations;
using MvvmCross.Localization;
using MvvmCross.Platform.Converters;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// What a restaurant offers, one line each: its handoff modes ("Pickup, Curbside pickup, Delivery"), its
    /// amenities ("Wi-Fi, Outdoor seating"), and, when the brand orders online but the restaurant cannot take
    /// orders now, its availability message.
    /// </summary>
    public class VendorAttributesValueConverter : MvxValueConverter<Restaurant, string>
    {
        private readonly IAppConfiguration _configuration;
        private readonly IMvxLanguageBinder _language;

        public VendorAttributesValueConverter(IAppConfiguration configuration, IMvxLanguageBinder language)
        {
            _configuration = configuration;
            _language = language;
        }

        protected override string Convert(Restaurant value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Falls back to the app-wide binder when none was injected.
            var language = _language ?? AppLanguageBinder.Current;
            var lines = new List<string>();

            // Distinct drops repeated texts, so two modes that map to the same text appear once;
            // the order follows the restaurant's list.
            var modes = (value.SupportedDeliveryModes ?? new List<DeliveryMode>())
                .Select(m => m.GetFriendlyDescription(language, value))
                .Distinct()
                .ToList();
            if (modes.Count > 0)
            {
                lines.Add(string.Join(", ", modes));
            }

            var attributes = (value.Attributes ?? new List<string>()).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            if (attributes.Count > 0)
            {
                lines.Add(string.Join(", ", attributes));
            }

            // Without a configuration, ordering counts as enabled, so the unavailability line can
            // still appear.
            var ordering = _configuration?.PrimarilyOrderingEnabled ?? true;
            if (ordering && !value.IsAvailable)
            {
                // A blank message from the restaurant falls back to the generic
                // Vendor_OrderingUnavailable text.
                lines.Add(string.IsNullOrWhiteSpace(value.AvailabilityMessage) ? language.GetText("Vendor_OrderingUnavailable") : value.AvailabilityMessage);
            }

            // Gives an empty string when there is nothing to show: no modes, no amenities and an
            // available restaurant.
            return string.Join("\n", lines);
        }
    }
}
