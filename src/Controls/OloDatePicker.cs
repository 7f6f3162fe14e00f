/*
 * A DatePicker that registers itself as its own date-change listener, re-raises each change as a
 * .NET event, and keeps ContentDescription set to the selected date as a short date string. Each
 * public constructor calls Initialize, which sets today's date with this object as listener. The
 * Init override ignores calls that pass any other listener, so that registration cannot be
 * replaced.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace AppCoreUI.Droid.Controls
{
    public class OloDatePicker : DatePicker, DatePicker.IOnDateChangedListener
    {
        public event EventHandler<DateChangedEventArgs> DateChangedEvent;

        public OloDatePicker(Context context) : base(context)
        {
            Initialize();
        }

        public OloDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public OloDatePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        public OloDatePicker(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// The JNI handle constructor skips Initialize, so no listener is registered through this
        /// path.
        /// </summary>
        protected OloDatePicker(IntPtr javaRef, JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }
        
        public override void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            // Calls with another listener are dropped entirely, including their year, month and
            // day.
            if(onDateChangedListener == this)
                base.Init(year, monthOfYear, dayOfMonth, onDateChangedListener);
        }

        public override void UpdateDate(int year, int month, int dayOfMonth)
        {
            base.UpdateDate(year, month, dayOfMonth);

            UpdateContentDescription();
        }

        public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // The event fires first and the accessibility text is refreshed afterwards.
            RaiseDateChangedEvent(new DateChangedEventArgs(year, monthOfYear, dayOfMonth));

            UpdateContentDescription();
        }

        private void UpdateContentDescription()
        {
            // Android months are zero-based and DateTime months are one-based, so Month 2 (March)
            // becomes month 3 here.
            ContentDescription = new DateTime(Year, Month + 1, DayOfMonth).ToShortDateString();
        }

        private void RaiseDateChangedEvent(DateChangedEventArgs args)
        {
            DateChangedEvent?.Invoke(this, args);
        }

        private void Initialize()
        {
            var now = DateTime.Now;
            // Subtracting 1 converts DateTime's one-based month to the picker's zero-based month:
            // April (4) becomes 3.
            Init(now.Year, now.Month - 1, now.Day, this);
        }
    }
}
