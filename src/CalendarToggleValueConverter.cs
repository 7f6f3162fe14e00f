/*
 * Converts a calendar type to true only when it equals the calendar type named by the binding
 * parameter's string.
 */
#nullable enable

using MvvmCross.Platform.Converters;
using System;
using System.Globalization;
using OloApiClient.Entities;

namespace AppCoreUI.Droid
{
    /// <summary>
    /// Converts a CalendarType to <see cref="bool"/> value.
    /// </summary>
    public class CalendarToggleValueConverter : MvxValueConverter<CalendarType, bool>
    {
        protected override bool Convert(CalendarType value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A parameter string that does not parse as a CalendarType yields false.
            if (!Enum.TryParse<CalendarType>(parameter.ToString(), out var type))
                return false;

            return value == type;
        }
    }
}
