using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppCore.Localizations;
using MvvmCross.Localization;
using OloApiClient.Entities;

namespace AppCore.Extensions
{
    /// <summary>
    /// The texts the screens show for handoff modes, wanted times and manual fire ("make it when I
    /// arrive"), from the language texts.
    /// </summary>
    public static class DisplayExtensions
    {
        /// <summary>
        /// The handoff mode's name, e.g. "Curbside pickup".
        /// </summary>
        public static string GetFriendlyDescription(this DeliveryMode mode, Restaurant restaurant)
        {
            return mode.GetFriendlyDescription(AppLanguageBinder.Current, restaurant);
        }

        public static string GetFriendlyDescription(this DeliveryMode mode, IMvxLanguageBinder language, Restaurant restaurant)
        {
            return Text(language, "DeliveryMode_" + mode);
        }

        /// <summary>
        /// The wanted-time choice's name: "ASAP (about 15 min)", "Schedule for later", or the
        /// restaurant's manual-fire label.
        /// </summary>
        public static string GetFriendlyDescription(this TimeMode mode, IMvxLanguageBinder language, Restaurant restaurant)
        {
            switch (mode)
            {
                case TimeMode.Asap:
                    return restaurant != null && restaurant.LeadTimeMinutes > 0
                        ? Text(language, "TimeMode_Asap_Estimate", restaurant.LeadTimeMinutes)
                        : Text(language, "TimeMode_Asap");
                case TimeMode.ManualFire:
                    return restaurant.GetManualFireLabel(language);
                default:
                    return Text(language, "TimeMode_" + mode);
            }
        }

        /// <summary>
        /// When the basket's order will be ready: "ASAP (ready around 12:30 PM)", "Tue, Dec 22 at
        /// 12:30 PM", or the manual-fire label.
        /// </summary>
        public static string GetFriendlyTimeDescription(this Basket basket, IMvxLanguageBinder language, Restaurant restaurant)
        {
            if (basket == null)
            {
                return string.Empty;
            }

            switch (basket.TimeMode)
            {
                case TimeMode.ManualFire:
                    return restaurant.GetManualFireLabel(language);
                case TimeMode.AdvancedOrder when basket.TimeWanted.HasValue:
                    return Text(language, "TimeWanted_Advance", FormatDay(basket.TimeWanted.Value), FormatTime(basket.TimeWanted.Value));
                default:
                    return basket.EarliestReadyTime > DateTime.MinValue
                        ? Text(language, "TimeWanted_Asap_ReadyAround", FormatTime(basket.EarliestReadyTime))
                        : Text(language, "TimeMode_Asap");
            }
        }

        /// <summary>
        /// The name of manual fire: the order is placed now and made when the customer checks in.
        /// </summary>
        public static string GetManualFireLabel(this Restaurant restaurant, IMvxLanguageBinder language)
        {
            return Text(language, "ManualFire_Label");
        }

        /// <summary>
        /// The title of the manual-fire explanation, e.g. "About \"Make it when I arrive\"".
        /// </summary>
        public static string GetAboutManualFire(this Restaurant restaurant, IMvxLanguageBinder language)
        {
            return Text(language, "ManualFire_About", restaurant.GetManualFireLabel(language));
        }

        /// <summary>
        /// Groups by key, keeping first-seen order, with the group of empty (or null) keys first.
        /// </summary>
        public static IEnumerable<IGrouping<string, T>> GroupWithEmptyKeysFirst<T>(this IEnumerable<T> source, Func<T, string> keySelector)
        {
            var groups = (source ?? Enumerable.Empty<T>()).GroupBy(item => keySelector(item) ?? string.Empty).ToList();
            return groups.Where(g => g.Key.Length == 0).Concat(groups.Where(g => g.Key.Length > 0)).ToList();
        }

        /// <summary>
        /// "12:30 PM" in local time.
        /// </summary>
        public static string FormatTime(DateTime time)
        {
            return ToLocal(time).ToString("h:mm tt", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "Tue, Dec 22" in local time.
        /// </summary>
        public static string FormatDay(DateTime time)
        {
            return ToLocal(time).ToString("ddd, MMM d", CultureInfo.InvariantCulture);
        }

        public static DateTime ToLocal(DateTime time)
        {
            return time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time;
        }

        private static string Text(IMvxLanguageBinder language, string key, params object[] args)
        {
            var binder = language ?? AppLanguageBinder.Current;
            return args.Length == 0 ? binder.GetText(key) : binder.GetText(key, args);
        }
    }
}
