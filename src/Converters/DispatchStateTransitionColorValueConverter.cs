/*
 * Gives the base transition-colour converter its Android theme colours: accent for completed
 * transitions and subtle body text for incomplete ones. Both are looked up from the application
 * context on every access.
 */
using Android.App;
using AppCore.Converters;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

using AndroidApp = Android.App.Application;

namespace AppCoreUI.Droid.Converters
{
    public class DispatchStateTransitionColorValueConverter : DispatchStateTransitionColorValueConverterBase
    {
        public override object CompleteColor => AndroidApp.Context.GetThemeColor(Resource.Attribute.olo_color_body_accent);

        public override object IncompleteColor => AndroidApp.Context.GetThemeColor(Resource.Attribute.olo_color_body_subtle_text);
    }
}
