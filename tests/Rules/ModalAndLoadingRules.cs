/*
 * Checks the presenter's modal stack and the loading indicator inside the harness app. Modal reads
 * the type name of the presenter's current modal fragment, or null when there is none. The modal
 * tests drive presentation through bundle keys and check which fragments are current afterwards.
 * The indicator test removes the indicator's fragment before displaying it.
 */
using System.Collections.Generic;
using AppCore.Presentation;
using AppCore.ViewModels.Feedback;
using AppCore.ViewModels.User;
using AppCoreUI.Droid;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Tests.Harness;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 32: modal stacks and the loading indicator.
    /// </summary>
    public class ModalAndLoadingRules
    {
        private static string Modal() => ((Presenter)Mvx.Resolve<IPresenter>()).CurrentModalFragment?.GetType().Name;

        [Fact]
        public void ModalStackStartsWithNoLoadingIndicatorRegistered()
        {
            using var app = App.Start();
            // Registers a null LoadingIndicator singleton; starting a modal stack must still show
            // the modal with no indicator to resolve.
            Mvx.RegisterSingleton<LoadingIndicator>((LoadingIndicator)null);
            app.Show(typeof(FeedbackTargetViewModel), "__START_MODAL_STACK__");
            Assert.Equal("FeedbackTargetView", Modal());
        }

        [Fact]
        public void ClearingTheModalStackAndStartingANewOneShowsTheScreenAsModal()
        {
            using var app = App.Start();
            app.Show(typeof(FeedbackTargetViewModel), "__START_MODAL_STACK__");
            // Both keys travel in one bundle: the open modal stack is cleared, then a new one
            // starts with the requested screen.
            var presentation = new MvxBundle(new Dictionary<string, string> { { "_CLEAR_MODAL_STACK_AND_CONTINUE_", "true" }, { "__START_MODAL_STACK__", "true" } });
            Mvx.Resolve<IPresenter>().Show(new MvxViewModelRequest(typeof(ForgotPasswordViewModel), null, presentation));
            app.Run("screen");
            Assert.Equal("ForgotPasswordView", Modal());
            // The non-modal fragment under the modal stack must still be HomeFragment.
            Assert.Equal("HomeFragment", ((Presenter)Mvx.Resolve<IPresenter>()).CurrentNonModalFragment?.GetType().Name);
        }

        [Fact]
        public void IndicatorShowsWhenItsFragmentWasNotMadeAtInitialize()
        {
            using var app = App.Start();
            // As when Initialize ran before the activity existed: no indicator fragment, no views.
            var manager = ((MvxAppCompatActivity)Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity).SupportFragmentManager;
            // Removes the indicator fragment by tag and runs pending transactions at once, so the
            // removal is complete before the display is created.
            manager.BeginTransaction().Remove(manager.FindFragmentByTag("LoadingIndicatorDialog")).Commit();
            manager.ExecutePendingTransactions();

            // A new display must create its own fragment when asked to show, and report IsShowing
            // afterwards.
            var display = new LoadingIndicatorDisplay();
            display.ShowIndicator("Loading");
            Assert.True(display.IsShowing);
        }
    }
}
