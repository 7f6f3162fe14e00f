/*
 * Dialog fragment for picking a date and time between two dates, which returns the choice to a
 * target fragment through OnActivityResult. GetInstance packs the title, both limits as
 * milliseconds since the Unix epoch, and the initial date and time as separate ints into
 * Arguments. OnCreate copies those values into fields, and OnCreateDialog builds the pickers from
 * the fields. OK sends year, 1-based month, day, hour and minute under the PARAM_ keys with
 * Result.Ok, and Cancel sends Result.Canceled with no data. Label and button texts come from the
 * language binder resolved in the constructor.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Controls;
using AppCoreUI.DroidResources;
using MvvmCross.Localization;
using MvvmCross.Platform;
using System;
using System.Text;

namespace AppCoreUI.Droid.Dialogs
{
    public class WantedTimePickerDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public static WantedTimePickerDialogFragment GetInstance(string title, DateTime? initValue, DateTime minDate, DateTime maxDate)
        {
            var frag = new WantedTimePickerDialogFragment();

            var bundle = new Bundle();
            bundle.PutString("title", title);

            // Limits keep only the date, because dateTimeToUnixMillis drops the time of day of
            // minDate and maxDate.
            bundle.PutLong("minDateMillis", dateTimeToUnixMillis(minDate));
            bundle.PutLong("maxDateMillis", dateTimeToUnixMillis(maxDate));

            // A null initValue starts the pickers at the device's current local time.
            var initValueActual = initValue ?? DateTime.Now;
            // Month is stored 1-based, as in DateTime; OnCreateDialog subtracts 1 for the picker.
            bundle.PutInt("initYear", initValueActual.Year);
            bundle.PutInt("initMonth", initValueActual.Month);
            bundle.PutInt("initDay", initValueActual.Day);
            bundle.PutInt("initHour", initValueActual.Hour);
            bundle.PutInt("initMin", initValueActual.Minute);

            frag.Arguments = bundle;

            return frag;
        }

        //keys for intent extras containing result data
        public const string PARAM_YEAR = "year";
        public const string PARAM_MONTH = "month";
        public const string PARAM_DAY = "day";
        public const string PARAM_HOUR = "hour";
        public const string PARAM_MINUTE = "minute";

        private string _title;
        private long _minDateMillis;
        private long _maxDateMillis;

        private int _initYear;
        private int _initMonth;
        private int _initDay;
        private int _initHour;
        private int _initMin;

        private OloDatePicker _datePicker;
        private OloTimePicker _timePicker;
        private OloAlertDialogBuilder _builder;
        private IMvxLanguageBinder _language;

        /// <summary>
        /// Private, so code outside the class gets instances through GetInstance, which also fills
        /// Arguments.
        /// </summary>
        private WantedTimePickerDialogFragment()
        {
            _language = Mvx.Resolve<IMvxLanguageBinder>();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _title = Arguments.GetString("title");

            _minDateMillis = Arguments.GetLong("minDateMillis");
            _maxDateMillis = Arguments.GetLong("maxDateMillis");
            _initYear = Arguments.GetInt("initYear");
            _initMonth = Arguments.GetInt("initMonth");
            _initDay = Arguments.GetInt("initDay");
            _initHour = Arguments.GetInt("initHour");
            _initMin = Arguments.GetInt("initMin");
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            View dlgView = View.Inflate(this.Activity, Resource.Layout.Checkout_Basket_WantedTimeDialog, null);

            var dateLabel = dlgView.FindViewById<TextView>(Resource.Id.DateLabel);
            dateLabel.Text = _language.GetText("Checkout_WantedTime_Date");
            var timeLabel = dlgView.FindViewById<TextView>(Resource.Id.TimeLabel);
            timeLabel.Text = _language.GetText("Checkout_WantedTime_Time");

            _datePicker = dlgView.FindViewById<OloDatePicker>(Resource.Id.DatePicker);

            _datePicker.MinDate = _minDateMillis;
            _datePicker.MaxDate = _maxDateMillis;
            // Months go to the picker 0-based and come back with 1 added: an initial month of 3 is
            // passed as 2.
            _datePicker.UpdateDate(_initYear, _initMonth - 1, _initDay);

            _timePicker = dlgView.FindViewById<OloTimePicker>(Resource.Id.TimePicker);
            _timePicker.UpdateTime(_initHour, _initMin);

            _builder = new OloAlertDialogBuilder(Activity)
                    .SetView(dlgView)
                    .SetPositiveButtonLegacy(_language.GetText("DefaultDialogOKText"), (a,c) =>
                    {
                        var result = new Intent();
                        result.PutExtra(PARAM_YEAR, _datePicker.Year);
                        result.PutExtra(PARAM_MONTH, _datePicker.Month + 1);
                        result.PutExtra(PARAM_DAY, _datePicker.DayOfMonth);
                        result.PutExtra(PARAM_HOUR, _timePicker.CurrentHourValue);
                        result.PutExtra(PARAM_MINUTE, _timePicker.CurrentMinuteValue);

                        // Both handlers report to TargetFragment, so a target must be set before
                        // the dialog is shown.
                        base.TargetFragment.OnActivityResult(base.TargetRequestCode, (int)Result.Ok, result);
                    })
                    .SetNegativeButtonLegacy(_language.GetText("Button_Cancel"), (a, c) =>
                    {
                        base.TargetFragment.OnActivityResult(base.TargetRequestCode, (int)Result.Canceled, null);
                    })
                    .SetTitle(_title);

            return _builder.Create();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs after OnCreateDialog has created _builder. No message is set, so focus goes to
            // the title, or nowhere when the title is empty.
            _builder.SetDialogAdaFocus(560);
        }


        private static long dateTimeToUnixMillis(DateTime dateTimeLocal)
        {
            // Date takes local midnight, and ToUniversalTime shifts it by the zone offset. At
            // UTC+2, local midnight becomes 22:00 UTC of the previous day, so the result is two
            // hours before that day's UTC midnight.
            var timeSpanSinceEpoch = dateTimeLocal.Date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)timeSpanSinceEpoch.TotalMilliseconds;
        }

        private static DateTime unixMillisToDateTime(long millis)
        {
            // The epoch is converted to local time before the milliseconds are added, so the
            // result is a local DateTime.
            var result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            result = result.ToLocalTime();
            return result.AddMilliseconds(millis);
        }
    }

}
