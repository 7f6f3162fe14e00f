/*
 * A TimePicker whose minute spinner is limited to quarter hours. After inflation it finds the
 * inner NumberPickers by position and replaces the minute range with four entries, so the minute
 * picker's Value is an index into MinuteValues, not a minute count. UpdateTime rounds minutes up
 * to the next quarter and moves the hour forward when rounding wraps past the hour. The base
 * CurrentHour and CurrentMinute are hidden behind obsolete errors so callers use these methods.
 * ContentDescription is refreshed after each change, and _internalUpdate holds back the per-step
 * refreshes inside UpdateTime so it refreshes only once.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AppCoreUI.Droid.Extensions;

namespace AppCoreUI.Droid.Controls
{
    public class OloTimePicker : TimePicker
    {
        /// <summary>
        /// Positions passed to FindNumberPicker to locate the hour, minute and AM/PM spinners
        /// inside the picker's own layout.
        /// </summary>
        private const int HoursIndex = 1;
        private const int MinutesIndex = 2;
        private const int MeridiansIndex = 3;
        private const int LongPressIntervalMs = 100;
        private const int ContentDescriptionUpdateDelayMs = 50;

        private NumberPicker _hours;
        private NumberPicker _minutes;
        private NumberPicker _meridians;
        private bool _internalUpdate;

        /// <summary>
        /// These labels match MinuteValues position by position: index 2 shows "30" and means 30.
        /// </summary>
        private readonly string[] MinuteDisplayValues = new[]
        {
            "00", "15", "30", "45"
        };

        private readonly int[] MinuteValues = new[]
        {
            0, 15, 30, 45
        };

        public int CurrentHourValue
        {
            get => base.CurrentHour.IntValue();
        }

        public int CurrentMinuteValue
        {
            // The minute picker's Value is an index from 0 to 3, so Value 3 gives 45.
            get => MinuteValues[_minutes.Value];
        }

        public int HourDisplay
        {
            // Gives 12 for both midnight and noon, as a twelve-hour clock shows them.
            get => CurrentHourValue % 12 == 0 ? 12 : CurrentHourValue % 12;
        }

        public int MinuteDisplay
        {
            get => CurrentMinuteValue;
        }

        public string MeridianDisplay
        {
            // The AM/PM text is whatever label the meridian spinner currently displays.
            get => _meridians.GetDisplayedValues()[_meridians.Value];
        }

        /// <summary>
        /// The error flag makes any use of these members a compile error, which steers callers away
        /// from minute values that bypass the index mapping.
        /// </summary>
        [Obsolete("Use CurrentMinuteValue, UpdateTime(), or UpdateMinutes() instead", true)]
        public new Java.Lang.Integer CurrentMinute
        {
            get => base.CurrentMinute;
            set => base.CurrentMinute = value;
        }

        [Obsolete("Use CurrentHourValue, UpdateTime(), or UpdateHours() instead", true)]
        public new Java.Lang.Integer CurrentHour
        {
            get => base.CurrentHour;
            set => base.CurrentHour = value;
        }

        public OloTimePicker(Context context) : base(context)
        {
        }

        public OloTimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public OloTimePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public OloTimePicker(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes)
        {
        }

        protected OloTimePicker(IntPtr javaRef, JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }

        public void UpdateTime(int hour24, int minutes)
        {
            _internalUpdate = true;
            // The flag is set first so UpdateMinutes and UpdateHours skip their own refresh.
            UpdateMinutes(minutes);

            //If the minutes becomes smaller after rounding up to the nearest 15
            //We need to make sure the hour is also updated to the hour that is displayed
            var hour = (MinuteDisplay < minutes) ? hour24 + 1 : hour24;
            // Example: UpdateTime(9, 50) rounds 50 to 0, and since 0 < 50 the hour becomes 10,
            // giving 10:00. UpdateTime(23, 50) yields hour 24, which UpdateHours wraps to 0.
            UpdateHours(hour);

            _internalUpdate = false;
            // The flag is cleared before this single refresh, so it reflects both the new hour and
            // the new minutes.
            UpdateContentDescription();
        }

        public void UpdateMinutes(int minutes)
        {
            // Adding 14 before the integer division rounds up to a multiple of 15: 7 becomes 15,
            // 15 stays 15, 46 becomes 60, and % 60 turns that into 0.
            var minutesRoundedTo15 = ((minutes + 14) / 15 * 15) % 60;
            _minutes.Value = Array.IndexOf(MinuteValues, minutesRoundedTo15);
            if (!_internalUpdate)
            {
                UpdateContentDescription();
            }
        }

        public void UpdateHours(int hour24)
        {
            // % 24 maps the carried hour 24 back to midnight.
            base.CurrentHour = new Java.Lang.Integer(hour24 % 24);
            if (!_internalUpdate)
            {
                UpdateContentDescription();
            }
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            _hours = this.FindNumberPicker(HoursIndex);
            _meridians = this.FindNumberPicker(MeridiansIndex);
            _minutes = this.FindNumberPicker(MinutesIndex);
            // The range shrinks to 0–3 before the labels are set, so the four labels exactly cover
            // the range.
            _minutes.MinValue = 0;
            _minutes.MaxValue = (MinuteDisplayValues.Length - 1);
            _minutes.SetDisplayedValues(MinuteDisplayValues);
            _minutes.SetOnLongPressUpdateInterval(LongPressIntervalMs);

            // Hooked here rather than in the constructors, after the child pickers have been
            // located.
            TimeChanged += OnTimeChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TimeChanged -= OnTimeChanged;
            }

            base.Dispose(disposing);
        }

        private void OnTimeChanged(object sender, TimeChangedEventArgs e)
        {
            // During UpdateTime the change events are ignored, because UpdateTime refreshes once
            // at the end.
            if (!_internalUpdate)
            {
                UpdateContentDescription();
            }
        }

        /// <summary>
        /// Due to a system bug, calling <see cref="ToString"/> immediately 
        /// after updating displays the old value
        /// </summary>
        private void UpdateContentDescription()
        {
            PostDelayed(() =>
            {
                // Only the time part of dt is formatted, so the date values do not reach the
                // description.
                var dt = new DateTime(1970, 1, 1, CurrentHourValue, CurrentMinuteValue, 0);
                ContentDescription = dt.ToShortTimeString();
            }, ContentDescriptionUpdateDelayMs);
        }
    }
}
