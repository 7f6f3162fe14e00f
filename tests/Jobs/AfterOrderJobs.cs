/*
 * Drives the signed-in app through reorder, order confirmation, check-in, delivery tracking,
 * favourites and account screens. Each test starts its own App and disposes it at the end, so
 * every test gets a new server, a new server clock and a new files folder. Tests type device
 * commands and check the printed screen through Title, Shows and Lacks. Where an order's state has
 * to move on, they advance the server store's clock instead of waiting. RecentOrder reaches an
 * order's details, and ReorderAndPay takes a reordered basket through payment.
 */
using System;
using MvvmCross.Platform;
using MvvmCross.Plugins.Location;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Issues 11 and 12: after ordering, and the account.
    /// </summary>
    public class AfterOrderJobs
    {
        /// <summary>
        /// This is the shared tail run after Reorder and any basket changes a test makes. It types
        /// Jane into CustomField, picks the saved card "Visa ending in 1111" under Payments, and
        /// taps through to the screen each caller checks next.
        /// </summary>
        private static readonly string[] ReorderAndPay = { "tap ButtonContainer", "tap ButtonContainer", "type CustomField Jane", "tap ButtonContainer", "tap Payments", "tap Visa ending in 1111", "tap CallToAction", "tap ButtonContainer", "tap ButtonContainer" };

        /// <summary>
        /// Starts the app with the given device arguments, signs in, and opens the first entry of
        /// the list behind the third home menu item. The caller owns the returned App and must
        /// dispose it.
        /// </summary>
        private static App RecentOrder(params string[] deviceArgs)
        {
            var app = App.Start(deviceArgs);
            app.Run(CheckoutJobs.SignIn);
            app.Run("tap HomeMenuList#2", "tap RecentOrdersList#0");
            return app;
        }

        [Fact]
        public void RecentOrderShowsItsDetailsAndReorders()
        {
            // RecentOrder leaves the app on the order details screen, which shows the order's
            // status and its single line.
            using var app = RecentOrder();
            Assert.Equal("Order details", app.Title);
            app.Shows("#OrderStatus", "1 x Classic Burger");
            app.Run("tap Reorder");
            Assert.Equal("Your basket", app.Title);
        }

        [Fact]
        public void ConfirmationSavesAFavouriteAndCancelsTheOrder()
        {
            // After paying, the confirmation saves the order as a favourite named "Friday lunch".
            // Cancelling needs a Yes on the prompt. Afterwards the status reads Cancelled and the
            // cancel control is no longer shown.
            using var app = RecentOrder();
            app.Run("tap Reorder");
            app.Run(ReorderAndPay);
            app.Shows("Thank you!");
            app.Run("tap SaveFavorite", "type Input Friday lunch", "tap Submit");
            app.Shows("Saved to your favorites.");
            app.Run("tap OK", "tap CancelOrder", "tap Yes");
            app.Shows("#OrderStatus \"Cancelled\"");
            app.Lacks("#CancelOrder");
        }

        [Fact]
        public void ManualFireOrderIsCheckedIn()
        {
            // Both location permissions are refused, so the app's request is recorded as refused
            // and the location watcher never starts. Check-in then has to be done by hand.
            using var app = RecentOrder("--deny", "ACCESS_FINE_LOCATION,ACCESS_COARSE_LOCATION");
            app.Run("tap Reorder", "tap WantedTimeContainer", "tap Make it when I arrive");
            app.Run(ReorderAndPay);
            app.Shows("Permission asked: android.permission.ACCESS_FINE_LOCATION (refused)");
            Assert.False(Mvx.Resolve<IMvxLocationWatcher>().Started);
            // The server clock moves on five minutes before the check-in taps.
            app.Server.Store.AdvanceClock(TimeSpan.FromMinutes(5));
            // Leaving the first check-in with back changes nothing: the button stays. A second
            // check-in through Pickup ends with the button gone.
            app.Run("tap CheckInButton", "back");
            app.Shows("#CheckInButton");
            app.Lacks("#CancelOrder");
            app.Run("tap CheckInButton", "tap Pickup", "tap ButtonContainer");
            app.Shows("Thanks! We're making your order now.");
            app.Lacks("#CheckInButton");
        }

        [Fact]
        public void DeliveryTrackingFollowsTheServerClock()
        {
            using var app = RecentOrder();
            // Delivery runs 10:00-21:00: the server's clock moves to the next noon, whenever the tests run.
            var noon = DateTime.Today.AddHours(12);
            // The clock advance is noon minus now. A run at 09:00 moves the server three hours
            // ahead to today's noon. A run at 15:00 finds noon already passed and moves 21 hours
            // ahead to tomorrow's noon.
            app.Server.Store.AdvanceClock((noon > DateTime.Now ? noon : noon.AddDays(1)) - DateTime.Now);
            app.Run("tap Reorder", "tap DeliveryModeContainer", "tap Delivery", "tap ListViewAddresses#0");
            app.Run(ReorderAndPay);
            app.Shows("Delivery fee", "\"$3.99\"");
            app.Run("tap TrackDelivery");
            Assert.Equal("Delivery status", app.Title);
            app.Shows("Ready around");
            // Twenty minutes later on the server clock, refreshing the tracking screen shows the
            // driver stage and an arrival estimate.
            app.Server.Store.AdvanceClock(TimeSpan.FromMinutes(20));
            app.Run("tap ButtonContainer");
            app.Shows("Your driver has your order.", "Arriving around");
        }

        [Fact]
        public void FavouriteStartsABasketAndIsDeletedAfterConfirmation()
        {
            using var app = App.Start();
            app.Run(CheckoutJobs.SignIn);
            app.Run("tap HomeMenuList#3");
            app.Shows("My usual");
            // A long tap offers Cancel and Delete. Cancel keeps the favourite, while Delete
            // removes it and brings up the NoFavorites empty state.
            app.Run("longtap ListView#0", "tap Cancel");
            app.Shows("My usual");
            app.Run("tap ListView#0");
            Assert.Equal("Your basket", app.Title);
            app.Run("back", "longtap ListView#0", "tap Delete");
            app.Shows("#NoFavorites");
        }

        [Fact]
        public void ExternalSignInReturnsThroughTheAppLink()
        {
            using var app = App.Start();
            // Choosing the other sign-in way goes through the external login and returns signed in
            // as Alex.
            app.Run("nav", "tap Sign in", "tap Sign in another way");
            Assert.Equal("Welcome, Alex!", app.Title);
        }

        [Fact]
        public void CreateAccountChecksEachFieldThenSignsIn()
        {
            using var app = App.Start();
            // The country picker is opened and dismissed, and the e-mail opt-in is toggled. The
            // confirm password differs by one character, so submitting stops on the mismatch
            // message.
            app.Run("nav", "tap Sign in", "tap Create an account", "tap CurrentCountryLayout", "tap Cancel", "tap Send me e-mail offers", "type Email new@example.com", "type Password Password9!", "type Confirm Password8!", "tap ButtonContainer");
            app.Shows("The passwords do not match.");
            app.Run("tap OK", "type Confirm Password9!", "type FirstName Nina", "type LastName New", "tap ButtonContainer");
            Assert.Equal("Welcome, Nina!", app.Title);
        }

        [Fact]
        public void ForgotPasswordSendsTheMailForAKnownAddressOnly()
        {
            using var app = App.Start();
            // An address with no account gets an error. The known address then gets the reset-mail
            // message.
            app.Run("nav", "tap Sign in", "tap Forgot your password?", "type Email nobody@example.com", "tap ButtonContainer");
            app.Shows("No account uses this e-mail address.");
            app.Run("tap OK", "type Email jane@example.com", "tap ButtonContainer");
            app.Shows("We've sent you an email to reset your password.");
        }

        [Fact]
        public void AccountUpdatesNameAndPassword()
        {
            using var app = App.Start();
            app.Run(CheckoutJobs.SignIn);
            // An external-login app link arriving while Jane is signed in ends in the not-finished
            // message. Jane stays signed in, as the account menu still shows her name.
            app.Run("open dalvedex://externallogin?token=deadbeef");
            app.Shows("Signing in did not finish. Please try again.");
            app.Run("tap OK", "nav", "tap Jane's account", "tap UserInfoItem", "type FirstName Janet", "tap Save");
            app.Shows("Your details were saved.");
            app.Run("tap OK", "tap PasswordItem", "type Password Password1!", "type NewPassword Password2!", "type ConfirmNewPassword Password2!", "tap ButtonContainer");
            app.Shows("Your password was changed.");
            app.Run("tap OK", "back");
            // Going back to home shows the greeting with the first name just saved.
            Assert.Equal("Welcome, Janet!", app.Title);
        }
    }
}
