/*
 * MvvmCross value converter that turns a bound bool into a LinearLayout orientation, for use with
 * an orientation target binding.
 */
using System;
using System.Globalization;
using Android.Widget;
using MvvmCross.Platform.Converters;

namespace AppCoreUI.Droid.Binding {
    
    /// <summary>
    /// True => Vertical Orientation, False => Horizontal Orientation
    /// </summary>
    public class BooleanToOrientationValueConverter : MvxValueConverter<bool, Orientation> {
        protected override Orientation Convert(bool value, Type targetType, object parameter, CultureInfo culture) {
            return value == false ? Orientation.Horizontal : Orientation.Vertical;
        }
    }
}
