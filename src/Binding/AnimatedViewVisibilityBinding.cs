/*
 * Visibility binding that starts a delayed transition on the view's parent before the base binding
 * applies the new visibility, so the change is animated.
 */
using Android.Transitions;
using Android.Views;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.Binders;
using static Android.Transitions.TransitionManager;

namespace AppCoreUI.Droid.Binding
{
    public class AnimatedViewVisibilityBinding : ViewVisibilityBinding
    {
        public const int DefaultAnimation = -1;

        private readonly int _transitionResource;

        public AnimatedViewVisibilityBinding(View view, bool collapsedIsGone = true, int transitionResource = DefaultAnimation) : base(view, collapsedIsGone)
        {
            // The -1 sentinel selects the Fade transition resource; any other value is used as
            // given.
            _transitionResource = transitionResource == DefaultAnimation ? Resource.Transition.Fade : transitionResource;
        }

        protected override void SetValueImpl(object target, object value)
        {
            // A view without a ViewGroup parent has no scene root, so its visibility changes
            // without animation.
            if (View.Parent is ViewGroup parent)
            {
                var transition = TransitionInflater.From(parent.Context).InflateTransition(_transitionResource);
                transition.AddTarget(View);
                BeginDelayedTransition(parent, transition);
            }

            base.SetValueImpl(target, value);
        }
    }
}
