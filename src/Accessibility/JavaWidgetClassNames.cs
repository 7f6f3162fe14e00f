/*
 * Caches the Java class names of Android's Button and ToggleButton widgets, read once when the
 * class is first used.
 */
namespace AppCoreUI.Droid.Accessibility
{
    public static class JavaWidgetClassNames
    {
        public static string Button = Java.Lang.Class.FromType(typeof(Android.Widget.Button)).Name;
        public static string ToggleButton = Java.Lang.Class.FromType(typeof(Android.Widget.ToggleButton)).Name;
    }
}
