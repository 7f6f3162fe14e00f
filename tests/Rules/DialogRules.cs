/*
 * Checks the dialog input service inside the harness app. It expects a text-input dialog to show
 * its initial text, and a service with no top activity never to complete a choice request. It also
 * expects that cancelling a second time picker keeps the time confirmed before, and that the
 * coupon dialog still takes input after its activity is paused and resumed.
 */
using System;
using Android.App;
using AppCore.Services;
using AppCoreUI.Droid.Dialogs;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Tests.Harness;
using Tests.Jobs;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 33: the dialogs' faults on plain input.
    /// </summary>
    public class DialogRules
    {
        /// <summary>
        /// Top-activity provider whose Activity is always null, so a service built on it has no
        /// activity in which to show a dialog.
        /// </summary>
        private class NoTopActivity : IMvxAndroidCurrentTopActivity
        {
            public Activity Activity => null;
        }

        [Fact]
        public void InputDialogShowsItsInitialTextAndNothingShowsWithoutAnActivity()
        {
            using var app = App.Start();
            // The returned task is discarded; the test checks only that the rendered screen shows
            // the input field already holding "Ann".
            _ = ((DialogInputService)Mvx.Resolve<IDialogInputService>()).GetStringAsync(new InputDialogParameters { Title = "Name", InitialInput = "Ann", PositiveButton = "OK" });
            app.Run("screen");
            app.Shows("#Input \"Ann\"");

            // With no activity no dialog can appear, so the task must stay incomplete after a
            // render instead of completing or faulting.
            var skipped = new DialogInputService(new NoTopActivity()).GetChoiceAsync(new DialogParameters { Title = "Sure?", PositiveButton = "Yes" });
            app.Run("screen");
            Assert.False(skipped.IsCompleted);
            // RadioDialogFragment must be creatable through a public parameterless constructor,
            // which Activator.CreateInstance needs.
            Assert.NotNull(Activator.CreateInstance(typeof(RadioDialogFragment)));
        }

        [Fact]
        public void CancelOnTheTimeChoiceKeepsTheLaterTimeWithoutAskingForIt()
        {
            using var app = OrderingJobs.Search("Madison");
            app.Run(CheckoutJobs.ScheduleForTomorrow);
            // Confirms 12:00 in the picker, then reopens it from WantedTimeContainer and cancels
            // that second picker.
            app.Run("type TimePicker 12:00", "tap OK", "tap WantedTimeContainer", "tap Cancel");
            app.Lacks("#TimePicker");
            app.Shows("12:00 PM\"");
        }

        [Fact]
        public void CouponDialogStillAnswersAfterAPauseAndResume()
        {
            using var app = App.Start();
            app.Run(CheckoutJobs.Basket);
            app.Run("tap CouponInfo");
            // Pauses and resumes the top activity while the coupon dialog is open; the later
            // typing and Ok tap must still apply the code.
            app.Phone.TopActivity.PerformPause();
            app.Phone.TopActivity.PerformResume();
            app.Run("type Input SAVE10", "tap Ok");
            app.Shows("SAVE10", "\"$1.15\"");
        }
    }
}
