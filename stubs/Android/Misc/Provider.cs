// Stand-in for Mono.Android's Android.Provider.Settings: a fixed android_id of the stand-in phone.
namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? "5f2b9c0e7a1d4e38" : null;
        }
    }
}
