/*
 * Picks the text colour for one inline option from the theme of the current top activity. When the
 * bound selection equals the option named by the converter parameter, the text uses the callout
 * action colour; otherwise it uses the ordinary callout text colour.
 */
using Android.App;
using Android.Graphics;

using AppCore.Configuration;
using AppCore.Extensions;

using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

using System;
using System.Globalization;

namespace AppCoreUI.Droid.Converters
{
    public class InlineTextColorValueConverter : MvvmCross.Platform.Converters.MvxValueConverter<InlineOptionSelection, Color>
    {
        protected override Color Convert(InlineOptionSelection value, Type targetType, object parameter, CultureInfo culture)
        {
            var targetValue = parameter as string;
            var mvxActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            // The parameter string is parsed into an InlineOptionSelection, with No passed to
            // ToEnum as the fallback value. The comparison therefore tells whether this option is
            // the one currently selected.
            if (value == targetValue.ToEnum<InlineOptionSelection>(InlineOptionSelection.No))
            {
                return mvxActivity.Activity.GetThemeColor(Resource.Attribute.olo_color_callout_box_action_text);
            }
            else
            {
            return mvxActivity.Activity.GetThemeColor(Resource.Attribute.olo_color_callout_box_text);
            }
        }
    }
}
