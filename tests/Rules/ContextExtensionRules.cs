/*
 * Tests the context extension helpers for runtime permissions and drawable lookup. It uses the
 * presenter's current fragment and the top activity of a freshly started app.
 */
using AppCoreUI.Droid;
using AppCoreUI.Droid.Extensions;
using AppCore.Presentation;
using Android.Content.PM;
using Android.Runtime;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Tests.Harness;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 32: the context helpers for permissions and drawables.
    /// </summary>
    public class ContextExtensionRules
    {
        [Fact]
        public void PermissionWorkflowAsksForTheMissingOneWhenOnlySomeAreGranted()
        {
            using var app = App.Start();
            const string camera = Android.Manifest.Permission.Camera;
            const string location = Android.Manifest.Permission.AccessCoarseLocation;
            // Location is asked for first, so of the two permissions requested below only the
            // camera is still missing.
            AndroidHost.AskPermission(location);
            var ran = false;
            var fragment = ((Presenter)Mvx.Resolve<IPresenter>()).CurrentFragment;

            // Wait blocks until the workflow's task finishes, so the checks below see its final
            // state.
            fragment.RequestPermissionWorkFlowAsync(new[] { camera, location }, () => ran = true, "Scan", 7).Wait();
            // The callback is not run in this case, yet the missing camera permission ends up
            // granted.
            Assert.False(ran);
            Assert.Equal(Permission.Granted, AndroidHost.CheckPermission(camera));
        }

        [Fact]
        public void DrawableByPathIsNullForAPathWithNoDrawable()
        {
            using var app = App.Start();
            // A path with no matching drawable gives null.
            Assert.Null(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.GetDrawableByPath("Images/NoSuchImage.png"));
        }
    }
}
