/*
 * Startup setup for this app on Android: it applies the app theme to the application context and
 * supplies this app's configuration to the shared setup.
 */
using Android.Content;
using AppCoreUI.Droid;
using AppCoreUI.Droid.Configuration;
using WhiteLabelApp;

namespace DalveDex.Droid
{
    public class Setup : SetupBase
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
            // SetTheme on application theme here
            applicationContext.SetTheme(Resource.Style.AppTheme);
        }

        protected override AppConfigBase GetConfiguration()
        {
            return new AppConfiguration(ApplicationContext);
        }
    }
}
