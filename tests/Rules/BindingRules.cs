/*
 * Checks two custom target bindings against real views on the current top activity. One binding
 * must not consume touches, and the other must not write typed text back into its source. Limits
 * supplies a source whose MaxLength starts as the string 5.
 */
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid;
using MvvmCross.Binding.Bindings;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Tests.Harness;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 32: custom target bindings leave the view and the source as they should.
    /// </summary>
    public class BindingRules
    {
        private class Limits
        {
            public string MaxLength { get; set; } = "5";
        }

        [Fact]
        public void DoubleTapBindingLeavesTouchesToTheView()
        {
            using var app = App.Start();
            var view = new View(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            // Constructing the binding is the only setup; nothing else is attached to the view.
            new ViewDoubleTapBinding(view);
            // A single Down touch at (1, 1) must go unhandled, so DispatchTouchEvent returns false
            // and the view keeps its own touch handling.
            Assert.False(view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 1, 1, 0)));
        }

        [Fact]
        public void TypingLeavesTheBoundMaxLengthAlone()
        {
            using var app = App.Start();
            var source = new Limits();
            var field = new EditText(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            // Binds the field's MaxLength to the source's MaxLength. Typing into the field
            // afterwards must not change the source value.
            new MvxFullBinding(source, field, new MvxBindingDescription { TargetName = "MaxLength", Source = { Path = "MaxLength" } });
            field.Text = "No onions";
            Assert.Equal("5", source.MaxLength);
        }
    }
}
