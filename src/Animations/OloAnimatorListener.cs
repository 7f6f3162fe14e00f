/*
 * Offers the same delegate pattern for property animators and adds a cancel callback; each handler
 * discards the Animator argument and forwards only when its Action is set. ScaleFade uses it to
 * switch hardware rendering on and off around its alpha animation.
 */
using System;
using Android.Animation;

namespace AppCoreUI.Droid.Animations
{
    public class OloAnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
    {
        public Action AnimationCancel { get; set; }
        public Action AnimationEnd { get; set; }
        public Action AnimationRepeat { get; set; }
        public Action AnimationStart { get; set; }

        public void OnAnimationCancel(Animator animation)
        {
            AnimationCancel?.Invoke();
        }

        public void OnAnimationEnd(Animator animation)
        {
            AnimationEnd?.Invoke();
        }

        public void OnAnimationRepeat(Animator animation)
        {
            AnimationRepeat?.Invoke();
        }

        public void OnAnimationStart(Animator animation)
        {
            AnimationStart?.Invoke();
        }
    }
}
