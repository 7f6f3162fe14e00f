/*
 * Tests how the accessibility helpers build spoken text, using real views created on the current
 * top activity. Two small fakes are registered in Mvx: KeyEcho returns each localisation key
 * unchanged, and Announcer records the last announcement. An assertion can then read the exact
 * text that was spoken.
 */
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Binding;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Tests.Harness;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 32: what the screen reader is given to speak.
    /// </summary>
    public class AccessibilityRules
    {
        /// <summary>
        /// Returns the key itself, with or without arguments, so the spoken text can be compared
        /// directly with the key.
        /// </summary>
        private class KeyEcho : IMvxLanguageBinder
        {
            public string GetText(string entryKey) => entryKey;
            public string GetText(string entryKey, params object[] args) => entryKey;
        }

        /// <summary>
        /// Keeps only the latest announced message. It reports touch exploration as on and has no
        /// focus setter.
        /// </summary>
        private class Announcer : AppCore.IAccessibilityManager
        {
            public string Spoken { get; private set; }
            public AppCore.IAdaFocusSetter FocusSetter => null;
            public bool IsTouchExploreEnabled => true;
            public void Announcement(string message, int milliseconds = 100) => Spoken = message;
            public void Dispose() { }
        }

        [Fact]
        public void GroupDescriptionLeavesOutTheChildrenOfAHiddenNestedGroup()
        {
            using var app = App.Start();
            // Views need an Android context, and the current top activity provides it.
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var host = new LinearLayout(context);
            // The nested group is Gone, so its child's text must not reach the host's description.
            var hidden = new LinearLayout(context) { Visibility = ViewStates.Gone };
            hidden.AddView(new TextView(context) { Text = "Hidden" });
            host.AddView(new TextView(context) { Text = "Shown" });
            host.AddView(hidden);

            var info = new AccessibilityNodeInfo();
            new ViewAccessibilityDelegate().OnInitializeAccessibilityNodeInfo(host, info);
            // Only the visible child's text appears.
            Assert.Equal("Shown", info.ContentDescription);
        }

        [Fact]
        public void VisibilityAnnouncementUsesTheWholeKeyAfterThePrefix()
        {
            using var app = App.Start();
            var announcer = new Announcer();
            // Registers the fakes in Mvx so the announcement text can be read back from announcer.
            Mvx.RegisterSingleton<IMvxLanguageBinder>(new KeyEcho());
            Mvx.RegisterSingleton<AppCore.IAccessibilityManager>(announcer);
            var view = new View(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity) { Visibility = ViewStates.Gone };
            // The tag holds the announce: prefix followed by the key, and only the part after the
            // prefix, ordered, is expected to be spoken.
            view.Tag = new Java.Lang.String("announce:ordered");

            // Making the Gone view visible triggers the announcement.
            new ViewVisibilityBinding(view).SetValue(true);
            Assert.Equal("ordered", announcer.Spoken);
        }
    }
}
