/*
 * Animates a view's layout height linearly from a start value to a target value, requesting a new
 * layout on every frame so the change shows.
 */
#nullable enable

using Android.Views;
using Android.Views.Animations;
using AppCore.Constants;

namespace AppCoreUI.Droid.Animations
{
    public class ResizeAnimation : Animation
    {
        int _targetHeight;
        int _startHeight;

        View _viewToAnimate;

        public ResizeAnimation(View viewToAnimate, int targetHeight, int startHeight)
        {
            _viewToAnimate = viewToAnimate;
            _targetHeight = targetHeight;
            _startHeight = startHeight;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // Example: start 100, target 300 and interpolated time 0.5 give 100 + 200 × 0.5 = 200.
            // The cast truncates any fraction toward zero.
            int newHeight = (int)(_startHeight + (_targetHeight - _startHeight) * interpolatedTime);
            _viewToAnimate.LayoutParameters.Height = newHeight;
            _viewToAnimate.RequestLayout();
        }

        /// <summary>
        /// Returns true because every frame resizes the view's layout.
        /// </summary>
        public override bool WillChangeBounds()
        {
            return true;
        }
    }
}
