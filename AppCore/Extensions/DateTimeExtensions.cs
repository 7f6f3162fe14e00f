/*
 * Time helpers for order scheduling: snapping a time to a minute grid, and converting a time to
 * Unix milliseconds.
 */
using System;

namespace AppCore.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime ToNearestMinuteInterval(this DateTime value, int minuteInterval, RoundingMode mode)
        {
            // A zero or negative interval leaves the time unchanged.
            if (minuteInterval <= 0)
            {
                return value;
            }

            var interval = TimeSpan.FromMinutes(minuteInterval).Ticks;
            // The grid is counted from tick zero, so a 15-minute interval lands on :00, :15, :30
            // and :45.
            var remainder = value.Ticks % interval;
            if (remainder == 0)
            {
                return value;
            }

            var down = value.Ticks - remainder;
            long ticks;
            switch (mode)
            {
                case RoundingMode.Down:
                    ticks = down;
                    break;
                case RoundingMode.Up:
                    ticks = down + interval;
                    break;
                default:
                    // Halfway rounds up: with 15 minutes, 12:07:30 gives 12:15 and 12:07 gives
                    // 12:00.
                    ticks = remainder * 2 >= interval ? down + interval : down;
                    break;
            }

            // Clamped so that rounding up near MaxValue cannot overflow; the Kind is kept.
            return new DateTime(Math.Min(ticks, DateTime.MaxValue.Ticks), value.Kind);
        }

        public static long ToUnixMilliseconds(this DateTime value)
        {
            // Unspecified times are treated as local.
            var utc = value.Kind == DateTimeKind.Utc ? value : DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime();
            return new DateTimeOffset(utc, TimeSpan.Zero).ToUnixTimeMilliseconds();
        }
    }
}
