/*
 * Tests custom controls on plain input: the quantity incrementer, the legend and disclaimer text
 * view, the time picker, the toolbar title and the payment amount field. Tests reach a control
 * either through app screens, using OrderingJobs.Search and CheckoutJobs steps, or by building it
 * directly on the top activity. The screen command is run before reading, so that pending view
 * updates are shown. ImageSpans and Disclaimer support the disclaimer test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Controls;
using AppCoreUI.DroidResources;
using OloApiClient.Entities;
using Tests.Harness;
using Tests.Jobs;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 33: the custom controls' faults on plain input.
    /// </summary>
    public class ControlRules
    {
        [Fact]
        public void IncrementerShowsTheKeptValueAndStopsRepeatingOnACancelledPress()
        {
            using var app = OrderingJobs.Search("Madison");
            // The value 150, typed into the quantity and entered, is not kept, and the field shows
            // 1 again.
            app.Run("tap Restaurantlist#0", "tap ButtonContainer", "tap Burgers", "tap CategoryList#1", "type Quantity 150", "enter Quantity");
            app.Shows("#Quantity \"1\"");

            var plus = app.Phone.TopActivity.FindViewById<ImageButton>(Resource.Id.PlusButton);
            // A long click starts repeated increments, and the Cancel touch event that follows
            // must stop them.
            plus.PerformLongClick();
            plus.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Cancel, 0, 0, 0));
            // Waits long enough that any repeat still running would have raised the quantity.
            Thread.Sleep(700);
            app.Run("screen");
            app.Shows("#Quantity \"1\"");
        }

        /// <summary>
        /// Reads SpannableStringBuilder's private _spans list by reflection and returns how many
        /// entries it holds. The text passed in must be a SpannableStringBuilder.
        /// </summary>
        private static int ImageSpans(object text) => ((IList)typeof(SpannableStringBuilder)
            .GetField("_spans", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(text)).Count;

        /// <summary>
        /// Builds a one-entry list with code * and a single mobile-app image, with the given text
        /// as the disclaimer.
        /// </summary>
        private static List<MenuItemLabelDisclaimer> Disclaimer(string text) => new List<MenuItemLabelDisclaimer>
        {
            new MenuItemLabelDisclaimer { Code = "*", Disclaimer = text, Images = { new MenuImage { GroupName = "mobile-app", Url = "http://127.0.0.1/v.png" } } },
        };

        [Fact]
        public void DisclaimersDrawEdgeCodesAndTheLatestListWins()
        {
            using var app = App.Start();
            var view = new LegendAndDisclaimersTextView(app.Phone.TopActivity, null) { ShowLegend = false };
            view.Disclaimers = Disclaimer("*Contains nuts*");
            app.Run("screen");
            // With the code at both the start and the end of *Contains nuts*, two spans are
            // expected.
            Assert.Equal(2, ImageSpans(view.TextFormatted));

            view.Disclaimers = Disclaimer("Old*");
            // Two lists are set one after the other, and only the second list's text must remain.
            view.Disclaimers = new List<MenuItemLabelDisclaimer> { new MenuItemLabelDisclaimer { Disclaimer = "New" } };
            app.Run("screen");
            Assert.Equal("New", view.Text);
        }

        [Fact]
        public void TimePickerDescribesTheTimeOnTheMainThread()
        {
            using var app = OrderingJobs.Search("Madison");
            app.Run(CheckoutJobs.ScheduleForTomorrow);
            // The date and time dialog is found by its DateTimeDialog tag.
            var dialog = (DialogFragment)((FragmentActivity)app.Phone.TopActivity).SupportFragmentManager.FindFragmentByTag("DateTimeDialog");
            var picker = dialog.Dialog.FindViewById<OloTimePicker>(Resource.Id.TimePicker);
            var before = picker.ContentDescription;
            // Setting 18:30 must not change the description right away. After the screen command
            // runs, the description reads 18:30.
            picker.UpdateTime(18, 30);
            Thread.Sleep(300);
            Assert.Equal(before, picker.ContentDescription);
            app.Run("screen");
            app.Shows("[desc: 18:30]");
        }

        [Fact]
        public void ToolbarTitleClearsAndPaymentAmountBuiltInCodeTakesAnAmount()
        {
            using var app = App.Start();
            var toolbar = app.Phone.TopActivity.FindViewById<OloToolbar>(Resource.Id.Toolbar);
            toolbar.TitleFormatted = null;
            // A null title gives an empty current title.
            Assert.Equal("", toolbar.CurrentTitle);

            var payment = new PaymentAmount(app.Phone.TopActivity) { Amount = 5m };
            var field = payment.FindViewById<EditText>(Resource.Id.PaymentAmount);
            // An amount of 5 is shown with two decimals.
            Assert.Equal("5.00", field.Text);
            field.Text = "7";
            // Typing 7 into the field sets Amount to 7.
            Assert.Equal(7m, payment.Amount);
        }
    }
}
