/*
 * Drives the ordering app through the basket, order setup, coupon, reward, upsell and payment
 * screens with harness command strings, and checks the amounts and messages each step shows.
 * SignIn, Basket and ScheduleForTomorrow are step lists that other test classes reuse, while
 * GuestDetails is used only by the guest payment tests here. Most tests start from WithBasket,
 * which launches a fresh app, signs in if asked, and builds the same two-item basket, so each
 * expected amount is traced from its $11.48 subtotal and $12.11 total. Each test disposes its app
 * through a using declaration.
 */
using Tests.Harness;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Issues 9 and 10: basket, order setup, checkout and payment.
    /// </summary>
    public class CheckoutJobs
    {
        /// <summary>
        /// Opens the navigation drawer and signs in with the test account. Other test classes run
        /// these same steps before they reach signed-in screens.
        /// </summary>
        internal static readonly string[] SignIn = { "nav", "tap Sign in", "type Email jane@example.com", "type Password Password1!", "tap ButtonContainer" };

        /// <summary>
        /// A basket of a Classic Burger and Fries at State Street (subtotal $11.48, total $12.11).
        /// </summary>
        internal static readonly string[] Basket =
        {
            "tap Start new order", "type search_src_text Madison", "tap SearchButton", "tap Restaurantlist#0", "tap ButtonContainer", "tap VendorMenuList#1", "tap CategoryList#0",
            "tap ContinueButton", "tap VendorMenuList#3", "tap CategoryList#0", "tap ContinueButton", "menu ShowCurrentBasket",
        };

        /// <summary>
        /// Opens the second restaurant's time choice and picks tomorrow's date, so a time typed next is still open whatever the hour the tests run at.
        /// </summary>
        internal static string[] ScheduleForTomorrow =>
            new[] { "tap Restaurantlist#1", "tap WantedTimeContainer", "tap Schedule for later", "type DatePicker " + System.DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") };

        /// <summary>
        /// Runs from the basket through checkout and the guest details to the card form. It fills
        /// every card field except the number, so each test types its own card number next.
        /// </summary>
        private static readonly string[] GuestDetails =
        {
            "tap ButtonContainer", "tap Continue", "tap GuestCheckout", "type FirstName Ann", "type LastName Lee", "type Email ann@example.com",
            "type phoneinput 608-555-0199", "tap Continue", "tap Continue", "tap ButtonContainer", "tap ListView#0", "type ExpirationMonth 12",
            "type ExpirationYear 2030", "type Cvv 123", "type Zip 53703",
        };

        /// <summary>
        /// Each call starts a new app instance. When sign-in is asked for, it runs before the
        /// basket steps, so the basket is built after sign-in. The caller owns the returned app and
        /// disposes it.
        /// </summary>
        private static App WithBasket(bool signedIn = false)
        {
            var app = App.Start();
            if (signedIn)
            {
                app.Run(SignIn);
            }
            app.Run(Basket);
            return app;
        }

        [Fact]
        public void BasketRemovesAnItemOnlyAfterConfirmation()
        {
            using var app = WithBasket();
            // Confirms the starting total before any change, so the later amounts are measured
            // from $12.11.
            app.Shows("\"$12.11\"");
            // LinearLayoutItems#1 is the second basket line, Fries. Cancelling the long-press
            // prompt must leave that line in place.
            app.Run("longtap LinearLayoutItems#1", "tap Cancel");
            app.Shows("\"Fries\"");
            app.Run("longtap LinearLayoutItems#1", "tap Remove");
            app.Lacks("\"Fries\"");
            // With Fries gone, the subtotal falls from $11.48 to the Classic Burger's $8.49, and
            // the total falls from $12.11 to $8.96.
            app.Shows("\"$8.49\"", "\"$8.96\"");
        }

        [Fact]
        public void HandoffModeAndLaterTimeAreSet()
        {
            using var app = WithBasket();
            app.Run("tap DeliveryModeContainer", "tap Curbside pickup");
            app.Shows("#DeliveryModeDescription \"Curbside pickup\"");
            app.Run("tap WantedTimeContainer");
            app.Shows("Schedule for later", "Make it when I arrive");
            app.Run("tap Schedule for later", "tap OK");
            app.Shows("#WantedTimeDescription");
            // The description must no longer start with ASAP. The pattern ends at the opening
            // quote plus ASAP, so any other time text passes.
            app.Lacks("#WantedTimeDescription \"ASAP");
        }

        [Fact]
        public void OrderSetupCarriesALaterTimeAndANewDeliveryAddressToTheBasket()
        {
            using var app = OrderingJobs.Search("Madison");
            // Order setup starts from the search list rather than the basket. The chosen time and
            // address must therefore carry into the basket opened at the end.
            app.Run(ScheduleForTomorrow);
            app.Run("type TimePicker 12:00", "tap OK", "tap DeliveryModeContainer", "tap Delivery", "type StreetAddress 12 Main St", "type City Madison",
                "type Zip 53703", "tap ButtonContainer", "menu ShowCurrentBasket");
            // The last pattern ends in a quote, so it matches only text that ends with the chosen
            // 12:00 PM time.
            app.Shows("#DeliveryModeDescription \"Delivery\"", "#DeliveryAddressDescription \"12 Main St\"", "at 12:00 PM\"");
        }

        [Fact]
        public void DeliveryAsksForEachMissingAddressFieldThenAddsTheFee()
        {
            using var app = WithBasket();
            app.Run("tap DeliveryModeContainer", "tap Delivery", "tap ButtonContainer");
            app.Shows("Please enter the street address.");
            // The city is typed together with the street, so the next refusal names only the zip
            // code.
            app.Run("tap OK", "type StreetAddress 12 Main St", "type City Madison", "tap ButtonContainer");
            app.Shows("Please enter the zip code.");
            app.Run("tap OK", "type Zip 53703", "tap ButtonContainer");
            // The $3.99 delivery fee raises the $12.11 total to $16.10.
            app.Shows("#DeliveryAddressDescription \"12 Main St\"", "\"$3.99\"", "\"$16.10\"");
        }

        [Fact]
        public void CouponRefusesAnUnknownCodeAppliesAKnownOneAndIsRemoved()
        {
            using var app = WithBasket();
            app.Run("tap CouponInfo", "type Input BADCODE", "tap Ok");
            app.Shows("is not valid");
            // The error dialog must be closed with OK before the coupon entry can be opened again.
            app.Run("tap OK", "tap CouponInfo", "type Input SAVE10", "tap Ok");
            // $1.15 equals 10% of the $11.48 subtotal, rounded to the cent.
            app.Shows("SAVE10", "\"$1.15\"");
            app.Run("tap CouponInfo", "tap Remove");
            app.Lacks("SAVE10");
            // Removing the coupon brings back the original total.
            app.Shows("\"$12.11\"");
        }

        [Fact]
        public void UpsellAddsASuggestionAndContinuesToSignIn()
        {
            using var app = WithBasket();
            app.Run("tap ButtonContainer");
            app.Shows("\"Chocolate Chip Cookie\"");
            // UpsellList#0 is the first suggestion, the Chocolate Chip Cookie checked above.
            app.Run("tap UpsellList#0");
            app.Shows("Added");
            app.Run("tap Continue");
            // Continuing while signed out leads to the sign-in choice, where the guest option is
            // shown.
            app.Shows("#GuestCheckout");
        }

        [Fact]
        public void RewardAppliesOnlyWhenConfirmed()
        {
            using var app = WithBasket(signedIn: true);
            // Leaving the reward detail with back instead of Apply must leave the total unchanged.
            app.Run("tap ButtonRewards", "tap RewardsList#0", "back");
            app.Shows("\"$12.11\"");
            app.Run("tap ButtonRewards", "tap RewardsList#0", "tap Apply");
            // Confirming the reward lowers the total from $12.11 to $10.54.
            app.Shows("#TextAppliedRewards \"Free cookie\"", "\"$10.54\"");
        }

        [Fact]
        public void GuestChecksOutWithANewCardAfterAWrongNumber()
        {
            using var app = WithBasket();
            app.Run(GuestDetails);
            // This number differs by one digit from the card that is accepted later. It must be
            // refused before any order is placed.
            app.Run("type CardNumber 4111111111111112", "tap CallToAction");
            app.Shows("Please enter a valid card number.");
            app.Run("tap OK", "card 4111111111111111 12 2030 123 53703", "tap CardScanButton");
            // Scanning fills the card number field, and the camera permission shows as granted on
            // this first scan.
            app.Shows("CAMERA (granted)", "#CardNumber \"4111111111111111\"");
            app.Run("tap CardScanButton");
            // A second scan must not ask for the camera permission again.
            app.Lacks("Permission asked");
            app.Run("tap CallToAction", "tap ButtonContainer", "tap ButtonContainer");
            // The order completes at the unchanged $12.11 total.
            app.Shows("Thank you!", "\"$12.11\"");
        }

        [Fact]
        public void DeclinedCardKeepsThePlaceOrderScreen()
        {
            using var app = WithBasket();
            app.Run(GuestDetails);
            // This number passes the form but is declined at payment, so the order is not
            // completed.
            app.Run("type CardNumber 4000000000000002", "tap CallToAction", "tap ButtonContainer", "tap ButtonContainer");
            app.Shows("The card was declined.");
            app.Lacks("Thank you!");
        }

        [Fact]
        public void GiftCardWithPinExternalPaymentAndPayInStoreSplitTheTotal()
        {
            using var app = WithBasket(signedIn: true);
            // Selects the saved Visa and then removes it. The whole $12.11 is then left to split
            // among the other methods.
            app.Run("tap ButtonContainer", "tap Continue", "tap Continue", "tap Payments", "tap Visa ending in 1111", "tap CallToAction", "longtap Visa ending in 1111", "tap Remove");
            app.Shows("Remaining: $12.11");
            // Applies $5 from a gift card. The wrong PIN, 9999, is refused first.
            app.Run("tap Add a gift card", "type CardNumber 6000111122223333",
                "type PaymentAmount 5", "tap CallToAction", "type Input 9999", "tap Submit", "screen");
            app.Shows("The gift card PIN is not correct.");
            app.Run("tap OK", "type Input 1234", "tap Submit");
            // $12.11 minus the $5 gift card leaves $7.11. After the right PIN, no PIN prompt
            // remains.
            app.Shows("Remaining: $7.11");
            app.Lacks("PIN required");
            app.Run("tap Pay with external provider", "type PaymentAmount 3", "tap CallToAction");
            // A further $3 from the external provider leaves $4.11, and pay in store then covers
            // that amount.
            app.Shows("Remaining: $4.11");
            app.Run("tap Pay in store", "tap CallToAction", "tap ButtonContainer", "tap ButtonContainer");
            // The receipt still shows the full $12.11, not only the part paid in store.
            app.Shows("Thank you!", "\"$12.11\"");
        }

        [Fact]
        public void TipIsAddedToTheTotal()
        {
            using var app = WithBasket(signedIn: true);
            app.Run("tap ButtonContainer", "tap Continue", "tap Continue", "tap AddTipButton", "tap Visa ending in 1111", "tap CallToAction",
                "type TipAmount 3", "enter TipAmount", "tap ButtonContainer");
            // $12.11 plus the $3.00 tip gives $15.11.
            app.Shows("\"$3.00\"", "\"$15.11\"");
            app.Run("tap AddTipButton");
            // Reopening the tip screen shows the kept amount without its dollar sign.
            app.Shows("\"3.00\"");
            app.Run("tap PercentButton25", "tap Visa ending in 1111", "tap CallToAction", "tap ButtonContainer", "tap ButtonContainer");
            // The 25% tip replaces the fixed one. 25% of the $11.48 subtotal is $2.87, and $12.11
            // plus $2.87 is $14.98.
            app.Shows("Thank you!", "\"$2.87\"", "\"$14.98\"");
        }
    }
}
