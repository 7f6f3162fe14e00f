/*
 * Exposes the five transition lifecycle callbacks (start, pause, resume, end and cancel) as
 * settable Action properties, each invoked only when assigned. ScaleFade creates one for each
 * animation it builds, and that listener's TransitionEnd restores the view and unregisters the
 * listener from inside the callback.
 */
using System;
using Android.Transitions;
using Android.Views;

namespace AppCoreUI.Droid.Animations
{
    public class OloTransitionListener : Java.Lang.Object, Transition.ITransitionListener
    {
        public Action TransitionStart { get; set; }
        public Action TransitionPause { get; set; }
        public Action TransitionResume { get; set; }
        public Action TransitionEnd { get; set; }
        public Action TransitionCancel { get; set; }

        public void OnTransitionStart(Transition transition)
        {
            TransitionStart?.Invoke();
        }

        public void OnTransitionPause(Transition transition)
        {
            TransitionPause?.Invoke();
        }

        public void OnTransitionResume(Transition transition)
        {
            TransitionResume?.Invoke();
        }

        public void OnTransitionEnd(Transition transition)
        {
            // A handler set here may remove this listener from its transition, as ScaleFade's
            // does.
            TransitionEnd?.Invoke();
        }

        public void OnTransitionCancel(Transition transition)
        {
            TransitionCancel?.Invoke();
        }
    }
}
