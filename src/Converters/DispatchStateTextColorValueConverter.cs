/*
 * Gives the base text-colour converter its Android theme colours: body text for active dispatch
 * states and subtle body text for inactive ones. Both are read from the application context on
 * every access.
 */
using Android.App;

using AppCore.Converters;

using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

using System;

using AndroidApp = Android.App.Application;

namespace AppCoreUI.Droid.Converters
{
    public class DispatchStateTextColorValueConverter : DispatchStateTextColorValueConverterBase
    {
        public override object ActiveColor => AndroidApp.Context.GetThemeColor(Resource.Attribute.olo_color_body_text);

        public override object InactiveColor => AndroidApp.Context.GetThemeColor(Resource.Attribute.olo_color_body_subtle_text);
    }
}
