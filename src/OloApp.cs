/*
 * Application entry point. On first start, it deletes a fixed set of data files from the app's
 * files directory and records a flag in private shared preferences so the deletion is not
 * repeated. It then stores itself as a static application context and initialises the
 * current-activity plugin.
 */
using System;
using Java.IO;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Plugin.CurrentActivity;

namespace AppCoreUI.Droid
{
    [Application]
    public class OloApp : Application
    {
        static OloApp _appInstance;

        public static bool AtLeastMarshmallow => Build.VERSION.SdkInt >= BuildVersionCodes.M;
        public static bool IsDeprecated => !AtLeastMarshmallow;

        public OloApp(IntPtr handle, Android.Runtime.JniHandleOwnership ownerShip) : base(handle, ownerShip) { }

        public override void OnCreate()
        {
            try
            {
                ISharedPreferences sharedPreferences =
                  ApplicationContext.GetSharedPreferences(
                      "google_bug_154855417",
                      FileCreationMode.Private
                  );

                // The flag is written only after all four deletes. If an exception occurs before
                // that, the cleanup runs again on the next start.
                if (!sharedPreferences.Contains("fixed"))
                {
                    string packageName = this.BaseContext.PackageName;
                    var zoomFile = new File(ApplicationContext.FilesDir, "ZoomTables.data");
                    var clientParams = new File(ApplicationContext.FilesDir, "SavedClientParameters.data.cs");
                    var serverControlledParam = new File(ApplicationContext.FilesDir, "DATA_ServerControlledParametersManager.data." + packageName);
                    var serverControlledParamV1 = new File(ApplicationContext.FilesDir, "DATA_ServerControlledParametersManager.data.v1." + packageName);

                    zoomFile.Delete();
                    clientParams.Delete();
                    serverControlledParam.Delete();
                    serverControlledParamV1.Delete();
                    sharedPreferences.Edit().PutBoolean("fixed", true).Apply();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }

            base.OnCreate();
            _appInstance = this;

            CrossCurrentActivity.Current.Init(this);
        }

        /// <summary>
        /// Null until OnCreate has stored the instance.
        /// </summary>
        public static Context AppContext { get { return _appInstance; } }
    }
}
