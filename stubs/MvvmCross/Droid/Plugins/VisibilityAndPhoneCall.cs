// Stand-in for the Droid parts of MvvmCross 5's Visibility and PhoneCall plugins: ViewStates for MvxVisibility, and a dial intent.
using Android.Content;
using Android.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Plugins.Visibility.Droid
{
    /// <summary>
    /// Maps MvxVisibility to ViewStates, and dials a number through a dial intent started from the
    /// current top activity.
    /// </summary>
    public class MvxDroidVisibility : IMvxNativeVisibility
    {
        public object ToNative(MvxVisibility visibility)
        {
            switch (visibility)
            {
                case MvxVisibility.Collapsed:
                    return ViewStates.Gone;
                case MvxVisibility.Hidden:
                    return ViewStates.Invisible;
                default:
                    return ViewStates.Visible;
            }
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.RegisterSingleton<IMvxNativeVisibility>(new MvxDroidVisibility());
    }
}

namespace MvvmCross.Plugins.PhoneCall.Droid
{
    public class MvxPhoneCallTask : IMvxPhoneCallTask
    {
        public void MakePhoneCall(string name, string number)
        {
            var intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number));
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.RegisterSingleton<IMvxPhoneCallTask>(new MvxPhoneCallTask());
    }
}
