/*
 * Animates a three-child LinearLayout to follow an InlineOptionSelection of Left, Center or Right.
 * On each change, the child at the previously selected index is moved to the newly selected index.
 * The children between the two shift one place the other way, and the rest keep their order. A
 * shared LayoutTransition is attached only while each reorder is made.
 */
using Android.Animation;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using System;
using AppCore.Configuration;

namespace AppCoreUI.Droid.Binding
{
    public class LinearLayoutSelectionBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Only position changes animate, so removing and re-adding a child moves it instead of
        /// fading it out and in. Changing is enabled explicitly and starts without delay, running
        /// for 250 ms.
        /// </summary>
        private readonly LayoutTransition _transition;
        /// <summary>
        /// Holds the enum's default until the first update, so the initial child order must match
        /// that value. It is also recorded when the switch matches no case.
        /// </summary>
        private InlineOptionSelection _previousSelection;
        private const int FirstPosition = 0;
        private const int SecondPosition = 1;
        private const int ThirdPosition = 2;
        
        private LinearLayout View => (LinearLayout)Target;

        public LinearLayoutSelectionBinding(LinearLayout linearLayout) : base(linearLayout)
        {
            _transition = new LayoutTransition();
            _transition.SetDuration(LayoutTransitionType.Changing, 250);
            _transition.SetStartDelay(LayoutTransitionType.Changing, 0);
            _transition.SetStartDelay(LayoutTransitionType.ChangeDisappearing, 0);
            _transition.SetStartDelay(LayoutTransitionType.ChangeAppearing, 0);
            _transition.DisableTransitionType(LayoutTransitionType.Disappearing);
            _transition.DisableTransitionType(LayoutTransitionType.Appearing);
            _transition.EnableTransitionType(LayoutTransitionType.Changing);
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(InlineOptionSelection);

        protected override void SetValueImpl(object target, object value)
        {
            var selection = (InlineOptionSelection) value;

            // The early return on an unchanged selection ensures each helper never sees its own
            // position as the previous one.
            if (_previousSelection == selection)
            {
                return;
            }
            
            switch (selection)
            {
                case InlineOptionSelection.Left:
                    FirstButtonSelection();
                    break;
                
                case InlineOptionSelection.Center:
                    SecondButtonSelection();
                    break;
                
                case InlineOptionSelection.Right:
                    ThirdButtonSelection();
                    break;
            }

            _previousSelection = selection;
        }

        private void FirstButtonSelection()
        {
            View.LayoutTransition = _transition;

            // With previous Right, lastPosition is 2. For [A,B,C] the loop moves B to index 2,
            // then A to index 1, giving [C,A,B].
            var lastPosition = _previousSelection == InlineOptionSelection.Center 
                            ? SecondPosition 
                            : ThirdPosition;

            for (var i = lastPosition; i > FirstPosition; i--)
            {
                var view = View.GetChildAt(i - 1);
                View.RemoveView(view);
                View.AddView(view, i);
            }
            
            View.RequestLayout();
            View.LayoutTransition = null;
        }

        private void SecondButtonSelection()
        {
            View.LayoutTransition = _transition;
            
            // Previous Left gives 0; anything else is treated as Right at 2. From Right, [A,B,C]
            // becomes [A,C,B]; from Left, it becomes [B,A,C].
            var viewPosition = _previousSelection == InlineOptionSelection.Left 
                            ? FirstPosition 
                            : ThirdPosition;

            if (viewPosition > SecondPosition)
            {
                var midView = View.GetChildAt(viewPosition - 1);
                View.RemoveView(midView);
                View.AddView(midView, ThirdPosition);
            }
            else if (viewPosition < SecondPosition)
            {
                var midView = View.GetChildAt(viewPosition + 1);
                View.RemoveView(midView);
                View.AddView(midView, FirstPosition);
            }
            
            View.RequestLayout();
            View.LayoutTransition = null;
        }

        private void ThirdButtonSelection()
        {
            View.LayoutTransition = _transition;
            
            // From Left, two moves turn [A,B,C] into [B,C,A]; from Center, one move gives [A,C,B].
            var firstPosition = _previousSelection == InlineOptionSelection.Left 
                            ? FirstPosition 
                            : SecondPosition;

            for (var i = firstPosition; i < ThirdPosition; i++)
            {
                var view = View.GetChildAt(i + 1);
                View.RemoveView(view);
                View.AddView(view, i);
            }
            
            View.RequestLayout();
            View.LayoutTransition = null;
        }
    }
}
