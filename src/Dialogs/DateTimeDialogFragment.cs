/*
 * Lets the user pick a date and a time inside a range, on a 15-minute grid. Title, button texts
 * and the minimum, maximum and initial dates are stored in Arguments, the dates as DateTime ticks.
 * The minimum is rounded down, the maximum up and the initial date to the nearest step.
 * OnCreateDialog fills the pickers from these values, and ValidateTime pulls the time back inside
 * the range on creation and on each change while the dialog is resumed. SelectedDate reads the
 * live pickers, so it reflects the screen only after OnCreateDialog has assigned them.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using AppCore.Extensions;

using AppCoreUI.Droid.Controls;
using AppCoreUI.DroidResources;

using MvvmCross.Platform;

using System;

namespace AppCoreUI.Droid.Dialogs
{
    public class DateTimeDialogFragment : DialogFragmentBase
    {
        /// <summary>
        /// Step, in minutes, used to round every stored or defaulted date.
        /// </summary>
        private const int MinuteInterval = 15;
        /// <summary>
        /// Android DatePicker months are zero-based while DateTime months are one-based. For
        /// example, March is 3 in DateTime and 2 in the picker, so this offset is subtracted when
        /// writing and added when reading.
        /// </summary>
        private const int MonthIndexOffset = 1;

        public const string TitleKey = "Title";
        public const string PositiveButtonKey = "PositiveButton";
        public const string NegativeButtonKey = "NegativeButton";
        private const string MinDateKey = "MinDateMilliseconds";
        private const string MaxDateKey = "MaxDateMilliseconds";
        private const string SelectedDateKey = "SelectedDateMilliseconds";

        private OloDatePicker _datePicker;
        private OloTimePicker _timePicker;
        private OloAlertDialogBuilder _builder;

        public string Title
        {
            get { return Arguments.GetString(TitleKey); }
            set { Arguments.PutString(TitleKey, value); }
        }

        public string PositiveButton
        {
            get { return Arguments.GetString(PositiveButtonKey); }
            set { Arguments.PutString(PositiveButtonKey, value); }
        }

        public string NegativeButton
        {
            get { return Arguments.GetString(NegativeButtonKey); }
            set { Arguments.PutString(NegativeButtonKey, value); }
        }

        public DateTime MinDate
        {
            // With nothing stored, the getter falls back to the current time rounded down,
            // recomputed on each read; for example, 10:07 gives 10:00.
            get { return new DateTime(Arguments.GetLong(MinDateKey, DateTime.Now.ToNearestMinuteInterval(MinuteInterval, RoundingMode.Down).Ticks)); }
            set { Arguments.PutLong(MinDateKey, value.ToNearestMinuteInterval(MinuteInterval, RoundingMode.Down).Ticks); }
        }

        public DateTime MaxDate
        {
            // With nothing stored, the getter falls back to the current time rounded up; for
            // example, 10:07 gives 10:15.
            get { return new DateTime(Arguments.GetLong(MaxDateKey, DateTime.Now.ToNearestMinuteInterval(MinuteInterval, RoundingMode.Up).Ticks)); }
            set { Arguments.PutLong(MaxDateKey, value.ToNearestMinuteInterval(MinuteInterval, RoundingMode.Up).Ticks); }
        }

        public DateTime InitialDate
        {
            get { return new DateTime(Arguments.GetLong(SelectedDateKey, DateTime.Now.ToNearestMinuteInterval(MinuteInterval, RoundingMode.Round).Ticks)); }
            // The value is clamped against MinDate and MaxDate before rounding, so those must
            // already be set. For example, with a minimum of 10:00 and a maximum of 12:00, a value
            // of 12:40 is stored as 12:00.
            set
            {
                DateTime clampedValue = value;
                if (value < MinDate)
                {
                    clampedValue = MinDate;
                }
                else if (value > MaxDate)
                {
                    clampedValue = MaxDate;
                }

                Arguments.PutLong(SelectedDateKey, clampedValue.ToNearestMinuteInterval(MinuteInterval, RoundingMode.Round).Ticks);
            }
        }

        public DateTime SelectedDate
        {
            // Seconds are always zero, and the picker month gets the offset added back to become a
            // DateTime month.
            get { return new DateTime(_datePicker.Year, _datePicker.Month + MonthIndexOffset, _datePicker.DayOfMonth, _timePicker.CurrentHourValue, _timePicker.CurrentMinuteValue, 0); }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            View content = View.Inflate(Activity, Resource.Layout.Checkout_Basket_WantedTimeDialog, null);

            TextView dateLabel = content.FindViewById<TextView>(Resource.Id.DateLabel);
            TextView timeLabel = content.FindViewById<TextView>(Resource.Id.TimeLabel);

            var language = Mvx.Resolve<MvvmCross.Localization.IMvxLanguageBinder>();
            dateLabel.Text = language.GetText("Checkout_WantedTime_Date");
            timeLabel.Text = language.GetText("Checkout_WantedTime_Time");

            // Read once so the date and time pickers start from the same value.
            DateTime initialValue = InitialDate;

            _datePicker = content.FindViewById<OloDatePicker>(Resource.Id.DatePicker);
            // The pickers take their limits as Unix milliseconds, while Arguments hold ticks, so
            // the limits are converted here.
            _datePicker.MinDate = MinDate.ToUnixMilliseconds();
            _datePicker.MaxDate = MaxDate.ToUnixMilliseconds();
            _datePicker.UpdateDate(initialValue.Year, initialValue.Month - MonthIndexOffset, initialValue.Day);

            _timePicker = content.FindViewById<OloTimePicker>(Resource.Id.TimePicker);
            _timePicker.UpdateTime(initialValue.Hour, initialValue.Minute);

            // Applies the same range check the change handlers use, so the first time shown
            // already lies within MinDate and MaxDate.
            ValidateTime();

            _builder = new OloAlertDialogBuilder(Activity)
                .SetView(content)
                .SetTitle(Title)
                .SetPositiveButton(PositiveButton)
                .SetNegativeButton(NegativeButton);

            return _builder.Create();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Set focus on dialog layer so buttons are active in A11y mode.  Delay focus long enough
            // for it to focus on one of the text inputs, otherwise it'll wind up back in the backing layer.
            _builder?.SetDialogAdaFocus(560);

            // Handlers are attached in OnResume and removed in OnPause. They run only while the
            // dialog is in the foreground and are not added twice across resume cycles.
            _timePicker.TimeChanged += OnTimeChanged;
            _datePicker.DateChangedEvent += OnDateChanged;
        }

        public override void OnPause()
        {
            base.OnPause();

            _timePicker.TimeChanged -= OnTimeChanged;
            _datePicker.DateChangedEvent -= OnDateChanged;
        }

        private void OnTimeChanged(object sender, TimePicker.TimeChangedEventArgs e)
        {
            ValidateTime();
        }

        private void OnDateChanged(object sender, DatePicker.DateChangedEventArgs e)
        {
            ValidateTime();
        }

        /// <summary>
        /// Only the time picker is corrected, because the date picker already has its own limits.
        /// If the combined value falls before MinDate, the time becomes MinDate's hour and minute,
        /// and if it falls after MaxDate, it becomes MaxDate's. For example, with a minimum of
        /// 14:00 today, picking 13:30 today moves the time to 14:00.
        /// </summary>
        private void ValidateTime()
        {
            DateTime selectedDate = SelectedDate;
            if (selectedDate < MinDate)
            {
                DateTime clampedDate = MinDate;
                _timePicker.UpdateTime(clampedDate.Hour, clampedDate.Minute);
            }
            else if (selectedDate > MaxDate)
            {
                DateTime clampedDate = MaxDate;
                _timePicker.UpdateTime(clampedDate.Hour, clampedDate.Minute);
            }
        }
    }
}
