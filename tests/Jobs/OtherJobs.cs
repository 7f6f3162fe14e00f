using Tests.Harness;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>Issues 12, 13 and 14: sign-in, feedback, sub-menu and web pages, deep links.</summary>
    public class OtherJobs
    {
        [Fact]
        public void LoginRefusesAWrongPasswordThenSignsIn()
        {
            using var app = App.Start();
            app.Run("nav", "tap Sign in", "type Email jane@example.com", "type Password wrong", "tap ButtonContainer");
            Assert.NotEqual("Welcome, Jane!", app.Title);
            app.Run("tap OK", "type Password Password1!", "tap ButtonContainer");
            Assert.Equal("Welcome, Jane!", app.Title);
        }

        [Fact]
        public void GuestFeedbackAsksForTheMissingNameThenIsRecorded()
        {
            using var app = App.Start();
            app.Run("nav", "tap Feedback", "tap FoodItem", "tap IssueItem", "tap GeneralItem", "tap ButtonContainer");
            app.Shows("Please enter your name.");
            app.Run("tap OK", "type FullName Ann Lee", "type Email ann@example.com", "type Feedback Cold fries", "tap ButtonContainer");
            app.Shows("#ButtonReview");
        }

        [Fact]
        public void SubMenuItemOpensItsWebPage()
        {
            using var app = App.Start();
            app.Run("nav", "tap Privacy & Agreements", "tap User Agreement");
            app.Shows("[url: https://orders.example/user-agreement?restrictedFlow=true]");
        }

        [Fact]
        public void LicensesPageShowsTheShippedText()
        {
            using var app = App.Start();
            app.Run("nav", "tap Privacy & Agreements", "tap Open Source Licenses");
            app.Shows("LicenseInfo.txt]", "| Open Source Licenses");
        }

        [Fact]
        public void DeepLinkOpensARestaurantMenuAndAnUnknownOneChangesNothing()
        {
            using var app = App.Start();
            app.Run("open dalvedex://nowhere");
            Assert.Equal("Welcome!", app.Title);
            app.Run("open dalvedex://restaurant/1");
            Assert.Equal("Menu", app.Title);
            app.Shows("\"Burgers\"");
        }
    }
}
