/*
 * Draws a selection border around whichever of three inline option buttons is selected, by moving
 * one shared highlight view inside the buttons' parent. The bound value is a menu option. Only a
 * selected one triggers placement, and its selection is mapped through a static table to a button
 * id. Placement waits until that button reports the same non-zero height on two reads 100 ms
 * apart. It then sizes the highlight to the button minus half its padding on each side, sets its
 * margins to the button's position, and animates later moves with a change-bounds transition.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Transitions;
using Android.Views;
using Android.Widget;
using AppCore.Configuration;
using AppCore.UiCore;
using AppCore.ViewModels.Adapters;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid {

    /// <summary>
    /// Binding to add the orange border highlight around the inline option selections.
    /// The binding will require you to provide one of the IMenuOptionInline classes as the
    /// target View (Container) property this way, it can find the IMenuOptionInlineSelection property
    /// and set the highlight to the right button.
    /// Example: Target="InlineOptionSelectionHighlight" for a View in the same place where the highlight
    /// should go.
    /// </summary>
    public class InlineOptionSelectionHighlightBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Each border inset is the button's padding divided by this value. With 16 px padding on
        /// every side and a 200 by 80 button, the highlight is 184 by 64 and starts 8 px right of
        /// and below the button's top-left corner.
        /// </summary>
        private const float PaddingDividend = 2f;

        /// <summary>
        /// Shared by every instance and filled by the first constructor; maps each inline selection
        /// to the id of its button inside the parent.
        /// </summary>
        private static readonly Dictionary<InlineOptionSelection, int> Buttons = new Dictionary<InlineOptionSelection, int>();

        public InlineOptionSelectionHighlightBinding(View target)
            : base(target)
        {
            // Guards the one-time fill, since a second Add of the same key would throw.
            if (Buttons.Count == 0)
            {
                Buttons.Add(InlineOptionSelection.FirstInlineOption, Resource.Id.FirstInlineButton);
                Buttons.Add(InlineOptionSelection.SecondInlineOption, Resource.Id.SecondInlineButton);
                Buttons.Add(InlineOptionSelection.ThirdInlineOption, Resource.Id.ThirdInlineButton);
            }
        }

        public override Type TargetType => typeof(View);

        protected override void SetValueImpl(object target, object value)
        {
            // Bindings of unselected options return here, so only the selected option's binding
            // moves the highlight.
            if (!(value is IMenuOptionInline inlineOption) || target == null ||
                !inlineOption.IsSelected) return;

            var parent = (target as View)?.Parent as ViewGroup;
            // The height read now is the reference that SetHighlight compares against to decide
            // whether layout has settled.
            var height = parent.FindViewById(Buttons[inlineOption.InlineSelection]).Height;
            SetHighlight(inlineOption.InlineSelection, parent, height);
        }

        private void SetHighlight(InlineOptionSelection selection, ViewGroup parent, int buttonHeight)
        {
            // 0 width (not hidden) - DO NOT REMOVE
            // Depending on the ordering of the xml, the highlight can actually be created before the inline options
            // Control, in which case these calculations need to be delayed
            var highlight = parent.FindViewById(Resource.Id.InlineHighlight);
            if (highlight.Width == 0)
            {
                highlight.Visibility = ViewStates.Invisible;
            }
            var selectedButton = parent.FindViewById(Buttons[selection]);

            var borderLeft = selectedButton.PaddingLeft / PaddingDividend;
            var borderRight = selectedButton.PaddingRight / PaddingDividend;
            var borderTop = selectedButton.PaddingTop / PaddingDividend;
            var borderBottom = selectedButton.PaddingBottom / PaddingDividend;

            int highlightWidth = (int)(selectedButton.Width - borderLeft - borderRight);
            int highlightHeight = (int)(selectedButton.Height - borderTop - borderBottom);

            // If the request is for a value of 0 it means that the UI data isn't done rendering
            // We can invalidate measure from here and call ourselves, but we risk getting stuck in a rendering loop
            // This delay binding schema should ease it
            if (selectedButton.Height == 0 || selectedButton.Height != buttonHeight)
            {
                highlight.Visibility = ViewStates.Invisible;
                
                // The retry uses the height just read as its new reference. Heights of 0, then
                // 120, then 120 need two retries before placement, because only two equal non-zero
                // reads in a row pass the check. The task is not awaited, so this call returns at
                // once.
                DelayBind(selection, parent, selectedButton.Height).ConfigureAwait(false);
                return;
            }

            // Only an already visible highlight is animated; the first placement appears directly
            // at its position.
            if (highlight.Visibility == ViewStates.Visible)
            {
                var transition = TransitionInflater.From(parent.Context)
                    .InflateTransition(Resource.Transition.ChangeBounds);
                transition.AddTarget(highlight);

                TransitionManager.BeginDelayedTransition(parent, transition);
            }

            var highlightParams = (FrameLayout.LayoutParams) highlight.LayoutParameters ??
                                  new FrameLayout.LayoutParams(highlightWidth, highlightHeight);

            highlightParams.Width = highlightWidth;
            highlightParams.Height = highlightHeight;
            // The offsets are the button's left and top edges plus the insets, so the highlight
            // lines up inside the button's padding.
            highlightParams.LeftMargin = (int) (selectedButton.Left + borderLeft);
            highlightParams.TopMargin = (int) (selectedButton.Top + borderTop);

            highlight.LayoutParameters = highlightParams;

            highlight.Visibility = ViewStates.Visible;
        }

        private async Task DelayBind(InlineOptionSelection selection, ViewGroup parent, int height)
        {
            // Increased delay for devices that may have a wider variation in baseline execution
            await Task.Delay(100);
            SetHighlight(selection, parent, height);
        }
    }
}
