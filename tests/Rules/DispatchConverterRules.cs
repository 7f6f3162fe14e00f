/*
 * Checks the dispatch-tracking value converters against the running app's theme, so every test
 * starts the app first. Converted icons must be drawables with the expected resource name and a
 * PorterDuffColorFilter whose colour equals the named theme attribute's colour. The text and
 * transition-line converters must return theme colours. Color resolves an attribute name through
 * reflection on Resource.Attribute. Tracker builds a DispatchStatusViewModel whose Order is set
 * through reflection, and the step converters receive that model through their parameter.
 */
using System;
using System.Globalization;
using Android.Graphics;
using Android.Graphics.Drawables;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Converters;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using OloApiClient.Entities;
using Tests.Harness;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 11: the dispatch-state converters' icons and colours (they need the app's theme and drawables).
    /// </summary>
    public class DispatchConverterRules
    {
        /// <summary>
        /// Reads the attribute's integer id from the generated Resource.Attribute field of that
        /// name, then resolves it through the application context's theme. An unknown name makes
        /// GetField return null and the call throw.
        /// </summary>
        private static int Color(string attribute) => Android.App.Application.Context.GetThemeColor(
            (int)typeof(Resource.Attribute).GetField(attribute).GetValue(null));

        private static DispatchStatusViewModel Tracker(DeliveryState state)
        {
            var viewModel = new DispatchStatusViewModel();
            // Status stays InProgress in every case, so only DeliveryState differs between
            // trackers.
            typeof(DispatchStatusViewModel).GetProperty("Order").SetValue(viewModel, new OrderStatus { DeliveryState = state, Status = OrderState.InProgress });
            return viewModel;
        }

        private static void AssertIcon(object converted, string drawable, string tint)
        {
            // The tint must be applied as a PorterDuffColorFilter; its Color is cast to int to
            // compare with the resolved theme colour.
            var icon = Assert.IsAssignableFrom<Drawable>(converted);
            Assert.Equal(drawable, icon.ResourceName);
            Assert.Equal(Color(tint), (int)Assert.IsType<PorterDuffColorFilter>(icon.ColorFilter).Color);
        }

        /// <summary>
        /// Unknown and OutForDelivery share the state_current drawable and differ only by tint,
        /// which is why AssertIcon checks both.
        /// </summary>
        [Theory]
        [InlineData(DeliveryState.Cancelled, "state_cancel", "olo_color_body_text")]
        [InlineData(DeliveryState.Delivered, "state_completed", "olo_color_body_accent")]
        [InlineData(DeliveryState.Unknown, "state_current", "olo_color_body_subtle_text")]
        [InlineData(DeliveryState.OutForDelivery, "state_current", "olo_color_body_accent")]
        public void DeliveryStateGetsItsIconAndTint(DeliveryState state, string drawable, string tint)
        {
            using var app = App.Start();
            AssertIcon(new DispatchStateToDrawableValueConverter().Convert(state, typeof(Drawable), null, CultureInfo.InvariantCulture), drawable, tint);
        }

        /// <summary>
        /// For a cancelled order, the Prepare step shows the cancel icon and the later Pickup step
        /// shows as inactive with the subtle tint.
        /// </summary>
        [Theory]
        [InlineData(DeliveryState.Cancelled, DispatchProgressStep.Prepare, "state_cancel", "olo_color_body_text")]
        [InlineData(DeliveryState.Cancelled, DispatchProgressStep.Pickup, "state_inactive", "olo_color_body_subtle_text")]
        [InlineData(DeliveryState.Delivered, DispatchProgressStep.Delivery, "state_completed", "olo_color_body_accent")]
        [InlineData(DeliveryState.Preparing, DispatchProgressStep.Prepare, "state_current", "olo_color_body_accent")]
        public void StepGetsItsIconAndTint(DeliveryState state, DispatchProgressStep step, string drawable, string tint)
        {
            using var app = App.Start();
            var parameter = Tuple.Create(Tracker(state), step);
            // The converted value 0 plays no part in the expected icon; the icon is chosen from
            // the tracker and step passed as the tuple parameter.
            AssertIcon(new DispatchStateIconValueConverter().Convert(0, typeof(Drawable), parameter, CultureInfo.InvariantCulture), drawable, tint);
        }

        [Fact]
        public void StepTextAndLineColoursFollowTheOrder()
        {
            using var app = App.Start();
            var preparing = Tracker(DeliveryState.Preparing);
            var text = new DispatchStateTextColorValueConverter();
            // While preparing, the current Prepare step text uses the body colour and the later
            // Delivery step uses the subtle colour. The returned Color is cast to int for
            // comparison.
            Assert.Equal(Color("olo_color_body_text"), (int)(Color)text.Convert(0, null, Tuple.Create(preparing, DispatchProgressStep.Prepare), null));
            Assert.Equal(Color("olo_color_body_subtle_text"), (int)(Color)text.Convert(0, null, Tuple.Create(preparing, DispatchProgressStep.Delivery), null));
            var line = new DispatchStateTransitionColorValueConverter();
            // The pickup-to-delivery line takes the accent colour once the order is out for
            // delivery, and stays subtle while it is still preparing.
            Assert.Equal(Color("olo_color_body_accent"), (int)(Color)line.Convert(0, null, Tuple.Create(Tracker(DeliveryState.OutForDelivery), DispatchStepTransition.PickupToDelivery), null));
            Assert.Equal(Color("olo_color_body_subtle_text"), (int)(Color)line.Convert(0, null, Tuple.Create(preparing, DispatchStepTransition.PickupToDelivery), null));
        }
    }
}
