/*
 * Checks the rules start-up and navigation rest on: fragment lookup by view-model type, the menus
 * AppConfiguration builds, and how the presenter's stack answers the __CLEAR_STACK__,
 * _NAVIGATE_BACK_CLEAR_STACK_ and __IN_PLACE__ keys and a Home request. Current reads the
 * presenter's current fragment type name. Back asks the presenter to navigate back, renders the
 * screen, and returns whether the back step was consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.Configuration;
using AppCore.Presentation;
using AppCore.ViewModels;
using AppCore.ViewModels.Checkout;
using AppCore.ViewModels.Feedback;
using AppCore.ViewModels.Generic;
using AppCore.ViewModels.User;
using AppCore.ViewModels.Vendor;
using AppCoreUI.Droid;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Tests.Harness;
using WhiteLabelApp;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 6: the rules the start rests on.
    /// </summary>
    public class StartRules
    {
        /// <summary>
        /// Home and MainMenu view models have no matching fragment, so lookup returns false and the
        /// out type is null.
        /// </summary>
        [Theory]
        [InlineData(typeof(FeedbackTargetViewModel), "FeedbackTargetView")]
        [InlineData(typeof(NotifyOrderingAvailableViewModel), "NotifyOrderingAvailableView")]
        [InlineData(typeof(UpsellViewModel), "UpsellView")]
        [InlineData(typeof(WebViewModel), "WebView")]
        [InlineData(typeof(HomeViewModel), null)]
        [InlineData(typeof(MainMenuViewModel), null)]
        public void FragmentLookupMatchesNamesWithoutTheirViewSuffixes(Type viewModel, string fragment)
        {
            // Lookup and configuration run without starting the app.
            var found = new FragmentTypeLookup().TryGetFragmentType(viewModel, out var type);
            Assert.Equal(fragment != null, found);
            Assert.Equal(fragment, type?.Name);
        }

        [Fact]
        public void ConfigurationBuildsEachMenuOnceFromItsOwnFactory()
        {
            var config = new AppConfiguration(null);
            var home = config.HomeMenuItems;
            var main = config.MainMenuItems;
            // Each second read must return the same instance, so each list is built once and then
            // reused.
            Assert.Same(home, config.HomeMenuItems);
            Assert.Same(main, config.MainMenuItems);
            Assert.Equal(new[] { "Start new order", "Your recent orders", "Your recent orders", "Your favorites" }, home.Select(i => i.Title));
            Assert.Equal(new[] { "Find Locations", "Feedback", "Privacy & Agreements" }, main.Select(i => i.Title));
        }

        private static string Current(App app) => ((Presenter)Mvx.Resolve<IPresenter>()).CurrentFragment?.GetType().Name;

        private static bool Back(App app)
        {
            var consumed = ((Presenter)Mvx.Resolve<IPresenter>()).NavigateBack();
            app.Run("screen");
            return consumed;
        }

        [Fact]
        public void ClearStackLeavesTheNewScreenAloneAboveHome()
        {
            using var app = App.Start();
            app.Show(typeof(FeedbackTargetViewModel));
            app.Show(typeof(ForgotPasswordViewModel));
            // Clearing drops the feedback and forgot-password screens: one back reaches Home, and
            // a second back on Home is not consumed.
            app.Show(typeof(LoginViewModel), "__CLEAR_STACK__");
            Assert.Equal("LoginView", Current(app));
            Assert.True(Back(app));
            Assert.Equal("HomeFragment", Current(app));
            Assert.False(Back(app));
        }

        [Fact]
        public void NavigateBackClearStackPopsToTheScreenBelowOrStays()
        {
            using var app = App.Start();
            app.Show(typeof(FeedbackTargetViewModel));
            app.Show(typeof(ForgotPasswordViewModel));
            app.Show(typeof(LoginViewModel));
            // CreateAccount is not on the stack, so LoginView stays current.
            app.Show(typeof(CreateAccountViewModel), "_NAVIGATE_BACK_CLEAR_STACK_");
            Assert.Equal("LoginView", Current(app));
            // FeedbackTarget is below, so the stack pops to it, dropping ForgotPassword and Login;
            // one back then reaches Home.
            app.Show(typeof(FeedbackTargetViewModel), "_NAVIGATE_BACK_CLEAR_STACK_");
            Assert.Equal("FeedbackTargetView", Current(app));
            Assert.True(Back(app));
            Assert.Equal("HomeFragment", Current(app));
        }

        [Fact]
        public void InPlaceReplacesTheTopScreen()
        {
            using var app = App.Start();
            app.Show(typeof(FeedbackTargetViewModel));
            app.Show(typeof(ForgotPasswordViewModel));
            // Login replaces ForgotPassword at the top, so back returns straight to the feedback
            // screen.
            app.Show(typeof(LoginViewModel), "__IN_PLACE__");
            Assert.Equal("LoginView", Current(app));
            Back(app);
            Assert.Equal("FeedbackTargetView", Current(app));
        }

        [Fact]
        public void HomeRequestPopsToTheFirstScreenAndBackClosesTheDrawerFirst()
        {
            using var app = App.Start();
            app.Show(typeof(FeedbackTargetViewModel));
            app.Show(typeof(LoginViewModel));
            // A Home request pops every screen above the first one.
            app.Show(typeof(HomeViewModel));
            Assert.Equal("HomeFragment", Current(app));

            // Opens the drawer; the first back only closes it and is consumed, the second back on
            // Home is not.
            app.Run("nav");
            app.Shows("(drawer open)");
            Assert.True(Back(app));
            app.Lacks("(drawer open)");
            Assert.False(Back(app));
        }
    }
}
