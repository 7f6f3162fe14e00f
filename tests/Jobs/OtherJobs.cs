/*
 * Covers sign-in, feedback, offers, sub-menu web pages and deep links, driving a fresh app in each
 * test with harness commands. Several tests reuse the CheckoutJobs sign-in and basket steps, and
 * one test checks the feedback stored by the harness server instead of the screen.
 */
using AppCore.ViewModels.User;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// Issues 12, 13 and 14: sign-in, feedback, sub-menu and web pages, deep links.
    /// </summary>
    public class OtherJobs
    {
        [Fact]
        public void LoginRefusesAWrongPasswordThenSignsIn()
        {
            using var app = App.Start();
            // The wrong password must be refused with a message, and the same form is then tried
            // again with the right one.
            app.Run("nav", "tap Sign in", "type Email jane@example.com", "type Password wrong", "tap ButtonContainer");
            app.Shows("The e-mail address or password is not correct.");
            app.Run("tap OK", "type Password Password1!", "tap ButtonContainer");
            // The title greets the signed-in user by first name.
            Assert.Equal("Welcome, Jane!", app.Title);
        }

        [Fact]
        public void GuestFeedbackAsksForTheMissingNameThenIsRecorded()
        {
            using var app = App.Start();
            // Guest feedback without a name is refused before it is sent.
            app.Run("nav", "tap Feedback", "tap FoodItem", "tap IssueItem", "tap GeneralItem", "tap ButtonContainer");
            app.Shows("Please enter your name.");
            app.Run("tap OK", "type FullName Ann Lee", "type Email ann@example.com", "type Feedback Cold fries", "tap ButtonContainer");
            app.Shows("#ButtonReview");
            app.Run("tap Done");
            // The second feedback is sent while signed in and picks the specific-restaurant
            // option.
            app.Run(CheckoutJobs.SignIn);
            app.Run("nav", "tap Feedback", "tap FoodItem", "tap QuestionItem", "tap SpecificItem", "type Feedback Which sauce?", "tap ButtonContainer");
            // [^1] takes the most recently stored feedback, the signed-in one, whose restaurant id
            // must be 1.
            Assert.Equal(1L, app.Server.Store.Feedback[^1].RestaurantId);
        }

        [Fact]
        public void OfferIsAppliedToTheBasket()
        {
            // This brand hides the offers entry (SupportsOffersInbox is off): the screen is asked for as the basket would.
            using var app = App.Start();
            app.Run(CheckoutJobs.SignIn);
            app.Run(CheckoutJobs.Basket);
            app.Show(typeof(OffersListViewModel));
            // Applying the first offer and going back returns to the basket, where the offer is
            // listed as applied.
            app.Run("tap OffersList#0", "tap ApplyOfferButton", "back");
            Assert.Equal("Your basket", app.Title);
            app.Shows("#TextAppliedRewards");
        }

        [Fact]
        public void SubMenuItemOpensItsWebPage()
        {
            using var app = App.Start();
            app.Run("nav", "tap Privacy & Agreements", "tap User Agreement");
            // The web page opens with the restricted-flow query and shows a refresh button.
            app.Shows("[url: https://orders.example/user-agreement?restrictedFlow=true]", "#ImageButtonRefresh");
        }

        [Fact]
        public void LicensesPageShowsTheShippedText()
        {
            using var app = App.Start();
            app.Run("nav", "tap Privacy & Agreements", "tap Open Source Licenses");
            // The page shows the bundled licence file under the title Open Source Licenses.
            app.Shows("LicenseInfo.txt]", "| Open Source Licenses");
        }

        [Fact]
        public void DeepLinkOpensARestaurantMenuAndAnUnknownOneChangesNothing()
        {
            using var app = App.Start();
            // An unrecognised link leaves the home screen in place.
            app.Run("open dalvedex://nowhere");
            Assert.Equal("Welcome!", app.Title);
            app.Run("open dalvedex://restaurant/1");
            Assert.Equal("Menu", app.Title);
            // A menu opened from a link still offers a back button.
            app.Shows("\"Burgers\"", "[desc: Back]");
        }
    }
}
