// Stand-in for MvvmCross 5's MvvmCross.Platform.Droid.Platform (MvvmCross.Platform.Droid): the current top activity, kept by the Mvx activities' lifecycle.
using Android.App;

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity { get; private set; }

        public void OnCreate(Activity activity) => Activity = activity;

        public void OnResume(Activity activity) => Activity = activity;

        public void OnDestroy(Activity activity)
        {
            if (ReferenceEquals(Activity, activity))
            {
                Activity = null;
            }
        }
    }
}
