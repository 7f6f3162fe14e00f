/*
 * Checks the home screen, the drawer menu and the outdated-Android warning, each test launching
 * the app through the harness and reading its title and screen text. The warning test runs two
 * launches on the same files, so a state kept by the first launch can be seen by the second.
 */
using System.Linq;
using Firebase.Analytics;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Issue 6: home screen, drawer menu, outdated-version warning.
    /// </summary>
    public class StartJobs
    {
        [Fact]
        public void HomeMenuOpensItsScreensAndBackReturns()
        {
            using var app = App.Start();
            Assert.Equal("Welcome!", app.Title);
            app.Shows("\"Start new order\"", "\"Your recent orders\"", "\"Your favorites\"");
            // No basket shortcut is shown before an order is started.
            app.Lacks("ShowCurrentBasket");

            app.Run("tap Start new order");
            Assert.Equal("Find a location", app.Title);
            app.Shows("#SearchLocations");

            app.Run("back");
            Assert.Equal("Welcome!", app.Title);
            app.Shows("#HomeMenuList");
        }

        [Fact]
        public void DrawerListsMainMenuAndAnItemOpensItsScreen()
        {
            using var app = App.Start();
            app.Run("nav");
            app.Shows("(drawer open)", "\"Find Locations\"", "\"Feedback\"", "\"Privacy & Agreements\"");
            // Opening the drawer is logged to analytics as a MainMenu event.
            Assert.Contains(FirebaseAnalytics.Logged, l => l.StartsWith("event MainMenu"));

            app.Run("tap Privacy & Agreements");
            Assert.Equal("Privacy & Agreements", app.Title);
            // Choosing an entry closes the drawer.
            app.Lacks("(drawer open)");
            app.Shows("\"User Agreement\"", "\"Open Source Licenses\"");

            app.Run("back");
            Assert.Equal("Welcome!", app.Title);
        }

        [Fact]
        public void OutdatedAndroidWarningShowsOnceAndTheToolbarItemReopensIt()
        {
            // Started as SDK level 21, the app shows the update warning dialog.
            using var first = App.Start("--sdk", "21");
            first.Shows("== Dialog ==", "\"Update Android\"");
            first.Run("tap OK");
            first.Lacks("== Dialog ==");
            // The first app is stopped before the second one starts on its files.
            first.Stop(false);

            // Reusing the first run's files keeps the record that the warning was seen, so the
            // warning does not appear again at launch.
            using var second = App.StartOn(first.Files, "--sdk", "21");
            second.Lacks("== Dialog ==");
            // The toolbar item reopens the warning on demand.
            second.Run("menu VersionDeprecation");
            second.Shows("== Dialog ==");
        }
    }
}
