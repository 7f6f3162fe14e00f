/*
 * Expands or collapses a view group from a bound boolean by setting its layout height to wrap
 * content or to zero. The change is animated with a transition started on its parent.
 */
using MvvmCross.Binding.Droid.Target;
using Android.Views;
using Android.Views.Animations;
using Android.Transitions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid
{
    public class InlineOptionVisibilityBinding : MvxAndroidTargetBinding
    {
        public InlineOptionVisibilityBinding(ViewGroup target) : base(target)
        {
        }

        public override System.Type TargetType
        {
            get { return typeof(ViewGroup); }
        }

        public override void SetValue(object value)
        {
            // Null values stop here, before reaching the base, so the row keeps its current
            // height.
            if (value == null) return;

            base.SetValue(value);
        }

        protected override void SetValueImpl(object target, object value)
        {
            // The call is ignored for a target that is not a ViewGroup, a value that is not a
            // bool, or a view without a ViewGroup parent or layout parameters.
            if (target is ViewGroup view && value is bool expandRow)
            {
                if (view.Parent is ViewGroup viewGroupParent)
                {
                    if (view.LayoutParameters is ViewGroup.LayoutParams layoutParams)
                    {
                        Transition transition = TransitionInflater.From(OloApp.AppContext).InflateTransition(Resource.Transition.ChangeBoundsSlideTop);
                        // The delayed transition must begin before the height changes so it
                        // captures the old bounds and animates to the new ones.
                        TransitionManager.BeginDelayedTransition(viewGroupParent, transition);
                        layoutParams.Height = expandRow ? ViewGroup.LayoutParams.WrapContent : 0;
                        // Reassigning the parameters makes the view request a layout, which
                        // applies the new height.
                        view.LayoutParameters = layoutParams;
                    }
                }
            }
        }
    }
}
