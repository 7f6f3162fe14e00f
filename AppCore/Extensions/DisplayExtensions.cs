/*
 * Every text goes through Text, which looks the key up in the given binder, or in the app-wide
 * one, and formats the text only when arguments are given. Mode texts use keys built from the enum
 * member's name. GroupWithEmptyKeysFirst orders grouped lists so that items without a key come
 * first.
 */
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
    /// The texts the screens show for handoff modes, wanted times and manual fire.
    /// </summary>
    public static class DisplayExtensions
    {
        public static string GetFriendlyDescription(this DeliveryMode mode, Restaurant restaurant) => mode.GetFriendlyDescription(AppLanguageBinder.Current, restaurant);
        /// <summary>
        /// The key is "DeliveryMode_" plus the member's name, so with the built-in provider a mode
        /// that has no text entry shows the key itself.
        /// </summary>
        public static string GetFriendlyDescription(this DeliveryMode mode, IMvxLanguageBinder language, Restaurant restaurant) => Text(language, "DeliveryMode_" + mode);

        public static string GetFriendlyDescription(this TimeMode mode, IMvxLanguageBinder language, Restaurant restaurant)
        {
            switch (mode)
            {
                case TimeMode.Asap:
                    // The estimate text is used only when the lead time is positive, and the lead
                    // time becomes its format argument; otherwise the plain ASAP text is used.
                    return restaurant != null && restaurant.LeadTimeMinutes > 0
                        ? Text(language, "TimeMode_Asap_Estimate", restaurant.LeadTimeMinutes)
                        : Text(language, "TimeMode_Asap");
                case TimeMode.ManualFire:
                    return restaurant.GetManualFireLabel(language);
                default:
                    return Text(language, "TimeMode_" + mode);
            }
        }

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
                // An advance order without a chosen time falls through to the default branch and
                // shows the ASAP wording.
                case TimeMode.AdvancedOrder when basket.TimeWanted.HasValue:
                    return Text(language, "TimeWanted_Advance", FormatDay(basket.TimeWanted.Value), FormatTime(basket.TimeWanted.Value));
                default:
                    // DateTime.MinValue marks a basket that has no estimated ready time; such a
                    // basket gets only the plain ASAP text.
                    return basket.EarliestReadyTime > DateTime.MinValue
                        ? Text(language, "TimeWanted_Asap_ReadyAround", FormatTime(basket.EarliestReadyTime))
                        : Text(language, "TimeMode_Asap");
            }
        }

        public static string GetManualFireLabel(this Restaurant restaurant, IMvxLanguageBinder language) => Text(language, "ManualFire_Label");
        /// <summary>
        /// The about text embeds the label, so a change to ManualFire_Label shows up in both texts.
        /// </summary>
        public static string GetAboutManualFire(this Restaurant restaurant, IMvxLanguageBinder language) => Text(language, "ManualFire_About", restaurant.GetManualFireLabel(language));

        public static IEnumerable<IGrouping<string, T>> GroupWithEmptyKeysFirst<T>(this IEnumerable<T> source, Func<T, string> keySelector)
        {
            // Null keys join the empty-key group. GroupBy keeps first-appearance order, so keys B,
            // null, A give the groups "", B, A.
            var groups = (source ?? Enumerable.Empty<T>()).GroupBy(item => keySelector(item) ?? string.Empty).ToList();
            return groups.Where(g => g.Key.Length == 0).Concat(groups.Where(g => g.Key.Length > 0)).ToList();
        }

        /// <summary>
        /// Both formatters use the invariant culture, so month names and AM/PM stay English on any
        /// device culture, as in 5:07 PM.
        /// </summary>
        public static string FormatTime(DateTime time) => ToLocal(time).ToString("h:mm tt", CultureInfo.InvariantCulture);
        public static string FormatDay(DateTime time) => ToLocal(time).ToString("ddd, MMM d", CultureInfo.InvariantCulture);
        /// <summary>
        /// Only UTC times are converted; Local and Unspecified times are taken as already local.
        /// </summary>
        public static DateTime ToLocal(DateTime time) => time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time;

        private static string Text(IMvxLanguageBinder language, string key, params object[] args)
        {
            var binder = language ?? AppLanguageBinder.Current;
            // Without arguments the text comes back unformatted, so braces in it are left alone.
            return args.Length == 0 ? binder.GetText(key) : binder.GetText(key, args);
        }
    }
}
