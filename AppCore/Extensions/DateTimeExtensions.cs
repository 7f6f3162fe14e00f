using System;

namespace AppCore.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time moved to a whole multiple of minuteInterval minutes past the hour (seconds
        /// dropped): down, up, or to the nearer one (halves up).
        /// </summary>
        public static DateTime ToNearestMinuteInterval(this DateTime value, int minuteInterval, RoundingMode mode)
        {
            if (minuteInterval <= 0)
            {
                return value;
            }

            var interval = TimeSpan.FromMinutes(minuteInterval).Ticks;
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
                    ticks = remainder * 2 >= interval ? down + interval : down;
                    break;
            }

            return new DateTime(Math.Min(ticks, DateTime.MaxValue.Ticks), value.Kind);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC; a time of unspecified kind counts as local time.
        /// </summary>
        public static long ToUnixMilliseconds(this DateTime value)
        {
            var utc = value.Kind == DateTimeKind.Utc ? value : DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime();
            return new DateTimeOffset(utc, TimeSpan.Zero).ToUnixTimeMilliseconds();
        }
    }
}
