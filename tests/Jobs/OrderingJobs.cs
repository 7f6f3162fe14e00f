/*
 * Covers finding a restaurant and ordering from its menu by driving the app with harness commands
 * and reading its rendered screen text. Search is the shared starting point: it launches a fresh
 * app and runs a text search, and CheckoutJobs and ControlRules build on it. The order of results
 * is checked by comparing where names first appear in the screen text. Two tests also look beyond
 * the screen, at the presenter's fragments and at the analytics log.
 */
using System.Linq;
using Android.Gms.Maps;
using AppCore.Presentation;
using AppCoreUI.Droid;
using Firebase.Analytics;
using MvvmCross.Platform;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Issues 7 and 8: find a restaurant, its menu, add and edit basket items.
    /// </summary>
    public class OrderingJobs
    {
        /// <summary>
        /// Returns a running app on the search results for the given place, and the caller disposes
        /// it. Unlike CheckoutJobs.Basket, which taps the search button, this presses enter in the
        /// search field.
        /// </summary>
        internal static App Search(string place)
        {
            var app = App.Start();
            app.Run("tap Start new order", "type search_src_text " + place, "enter search_src_text");
            return app;
        }

        [Fact]
        public void SearchListsNearestFirstAndSelectingOpensTheMenu()
        {
            using var app = App.Start();
            // The location permission already shows as granted at launch, so using the current
            // location needs no prompt.
            app.Shows("ACCESS_FINE_LOCATION (granted)");
            // With a device location set, results are listed nearest first, and the next check
            // relies on Monroe Street coming first.
            app.Run("tap Start new order", "location 43.064 -89.41", "tap UseMyLocation");
            // Both names must be on screen for this IndexOf comparison to reflect their order.
            Assert.True(app.Screen.IndexOf("DalveDex Monroe Street") < app.Screen.IndexOf("DalveDex State Street"));
            app.Run("type search_src_text Madison", "enter search_src_text");
            // A text search for the city puts State Street first instead.
            Assert.True(app.Screen.IndexOf("DalveDex State Street") < app.Screen.IndexOf("DalveDex Monroe Street"));
            app.Run("type search_src_text Atlantis", "enter search_src_text");
            app.Shows("#NoResults");
            app.Run("type search_src_text 53703", "enter search_src_text");
            app.Shows("1.6 mi");
            app.Run("type search_src_text Madison", "enter search_src_text", "tap Restaurantlist#0", "tap ButtonContainer");
            Assert.Equal("Menu", app.Title);
        }

        [Fact]
        public void FilterNarrowsTheListAndResetRestoresIt()
        {
            using var app = Search("Madison");
            // Turning on the Wi-Fi filter shows as a checked option. The narrowed list is checked
            // after leaving the filter screen.
            app.Run("menu FilterLocations", "tap Wi-Fi");
            app.Shows("(checked)");
            app.Run("back");
            app.Shows("DalveDex State Street");
            app.Lacks("DalveDex Monroe Street");
            // Reset clears the checked option, and after back Monroe Street is listed again.
            app.Run("menu FilterLocations", "menu ResetFilter");
            app.Lacks("(checked)");
            app.Run("back");
            app.Shows("DalveDex Monroe Street");
        }

        [Fact]
        public void RestaurantInfoShowsAddressPhoneAndHoursPerMode()
        {
            using var app = Search("Madison");
            app.Run("tap Info");
            Assert.Equal("Location details", app.Title);
            app.Shows("410 State St", "(608) 555-0141");
            // No delivery hours indicator is shown for this restaurant, but the drive-thru hours
            // can be opened.
            app.Lacks("#DeliveryCalendarIndicator");
            app.Run("tap ShowDriveThruCalendar");
            app.Shows("6:00 AM - 11:59 PM");
            // Counts the map fragments held by the current fragment's FragmentManager, so the
            // count before opening the map can be compared with the count after it.
            int Maps() => ((Presenter)Mvx.Resolve<IPresenter>()).CurrentFragment.FragmentManager.Fragments.Count(f => f is SupportMapFragment);
            var maps = Maps();
            app.Run("tap Show on map");
            app.Shows("Marker \"DalveDex State Street\"");
            app.Run("back");
            // Going back from the map must leave the same number of map fragments as before it was
            // opened.
            Assert.Equal(maps, Maps());
            // Favoriting while signed out leads through the sign-in form, and the icon is checked
            // afterwards.
            app.Run("tap FavoriteIcon", "type Email jane@example.com", "type Password Password1!", "tap ButtonContainer");
            app.Shows("#FavoriteIcon \"Favorite location\" (checked)");
        }

        [Fact]
        public void NotifyMeRefusesABadEmailAndRecordsAGoodOne()
        {
            using var app = Search("Milwaukee");
            // The second Milwaukee result opens the notify-me screen instead of a menu.
            app.Run("tap Restaurantlist#1");
            Assert.Equal("Get notified", app.Title);
            app.Run("type EmailAddress foo", "tap Notify me");
            app.Shows("Please enter a valid email address.");
            app.Run("tap OK", "type EmailAddress foo@example.com", "tap Notify me");
            app.Shows("You're on the list");
            app.Run("tap Ok");
            // Closing the confirmation returns to the location search.
            Assert.Equal("Find a location", app.Title);
        }

        [Fact]
        public void MenuListsCategoriesAndACategoryItsProducts()
        {
            using var app = Search("Madison");
            app.Run("tap Restaurantlist#0", "tap ButtonContainer");
            app.Shows("Try our new milkshakes!", "\"Burgers\"", "\"Drinks\"");
            app.Run("tap Burgers");
            Assert.Equal("Burgers", app.Title);
            app.Shows("\"Classic Burger\"", "\"$8.49\"", "Legend");
        }

        [Fact]
        public void AddingAProductWithOptionsAndQuantityFillsTheBasket()
        {
            using var app = Search("Madison");
            // Picks three sauces on a product that allows at most two, so continuing is refused.
            app.Run("tap Restaurantlist#0", "tap ButtonContainer", "tap Burgers", "tap CategoryList#2", "tap Honey mustard", "tap Buffalo", "tap Ranch", "tap ContinueButton");
            app.Shows("Please choose no more than 2");
            // Leaves that product and opens another one, adding Cheddar and raising the quantity
            // to 2.
            app.Run("tap OK", "back", "tap CategoryList#1", "tap Cheddar", "tap PlusButton");
            app.Shows("#Quantity \"2\"");
            app.Run("tap ContinueButton");
            Assert.Equal("Menu", app.Title);
            app.Shows("Review basket ($");
            // The analytics log must record the addition together with its quantity of 2.
            Assert.Contains(FirebaseAnalytics.Logged, l => l.StartsWith("event add_to_cart") && l.Contains("quantity=2"));
        }

        [Fact]
        public void EditingABasketItemSavesItAndRemovingDropsIt()
        {
            using var app = Search("Madison");
            // Adds two Veggie Burgers, and ActionButton then opens the basket.
            app.Run("tap Restaurantlist#0", "tap ButtonContainer", "tap Burgers", "tap CategoryList#1", "tap PlusButton", "tap ContinueButton", "tap ActionButton");
            app.Shows("2 x Veggie Burger");
            // Lowering the quantity to 1 changes the line to plain Veggie Burger.
            app.Run("tap 2 x Veggie Burger", "tap MinusButton", "tap ContinueButton");
            app.Lacks("2 x Veggie Burger");
            app.Shows("\"Veggie Burger\"");
            app.Run("tap Veggie Burger", "menu MenuItemRemove");
            app.Lacks("Veggie Burger");
        }
    }
}
