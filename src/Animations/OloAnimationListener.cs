/*
 * Adapts Android's view-animation listener interface to optional C# delegates, so callers attach
 * lambdas for start, repeat and end instead of writing a listener class. Each callback ignores the
 * Animation argument and does nothing when its delegate is unset.
 */
using System;
using Android.Animation;
using Android.Transitions;
using Android.Views;
using Android.Views.Animations;
using AppCore.Extensions;
using AppCore.Platform.Extensions;
using AppCoreUI.Droid.Extensions;
using Java.Util;
using Animation = Android.Views.Animations.Animation;
using IAnimationListener = Android.Views.Animations.Animation.IAnimationListener;

namespace AppCoreUI.Droid.Animations
{
    /// <summary>
    /// Derives from Java.Lang.Object so an instance can be handed to Java as a real listener peer.
    /// </summary>
    public class OloAnimationListener : Java.Lang.Object, IAnimationListener
    {
        public Action AnimationEnd { get; set; }
        public Action AnimationRepeat { get; set; }
        public Action AnimationStart { get; set; }

        public void OnAnimationEnd(Animation animation)
        {
            AnimationEnd?.Invoke();
        }

        public void OnAnimationRepeat(Animation animation)
        {
            AnimationRepeat?.Invoke();
        }

        public void OnAnimationStart(Animation animation)
        {
            AnimationStart?.Invoke();
        }
    }
}
