/*
 * A Visibility transition that scales and fades a view in or out together. CaptureStartValues
 * records the view's scale and alpha. OnAppear and OnDisappear choose the start and end factors
 * and pass them to CreateAnimation, which turns them into three animators played at once.
 * CreateAnimation also registers a one-shot transition listener that puts the view back to its
 * pre-animation scale and alpha. It attaches an animator listener that enables hardware rendering
 * only while the fade runs.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Transitions;
using Android.Util;
using Android.Views;
using AppCore.Extensions;
using AppCore.Platform.Extensions;
using AppCoreUI.Droid.Extensions;
using Java.Lang;

namespace AppCoreUI.Droid.Animations
{
    public class ScaleFade : Visibility
    {
        /// <summary>
        /// Keys in TransitionValues.Values under which the captured start state is stored and later
        /// read back by GetFloat.
        /// </summary>
        private const string ScaleXPropertyKey = "AppCoreUI.Droid.Transitions:ScaleFade:ScaleX";
        private const string ScaleYPropertyKey = "AppCoreUI.Droid.Transitions:ScaleFade:ScaleY";
        private const string AlphaPropertyKey = "AppCoreUI.Droid.Transitions:ScaleFade:Alpha";

        private const string AlphaProperty = "alpha";

        private const float Transparent = 0f;
        private const float Opaque = 1f;
        private const float FullSize = 1f;

        private struct AnimationRange
        {
            public float Start { get; set; }
            public float End { get; set; }
        }
        
        public ScaleFade()
        {
            // A zero DisappearScale makes views grow from nothing on appear and shrink to nothing
            // on disappear.
            DisappearScale = 0;
        }

        public ScaleFade(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DisappearScale = 0;
        }

        /// <summary>
        /// JNI constructor; DisappearScale keeps its float default of 0 here as well.
        /// </summary>
        protected ScaleFade(IntPtr javaRef, JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }
        
        public float DisappearScale { get; set; }
        
        /// <summary>
        /// Calls base first so Visibility records its own visibility data, then adds the view's
        /// current scale and alpha; a null view leaves only the base data.
        /// </summary>
        public override void CaptureStartValues(TransitionValues transitionValues)
        {
            base.CaptureStartValues(transitionValues);

            View view = transitionValues.View;
            if (view == null)
            {
                return;
            }

            transitionValues.Values.Add(ScaleXPropertyKey, view.ScaleX);
            transitionValues.Values.Add(ScaleYPropertyKey, view.ScaleY);
            transitionValues.Values.Add(AlphaPropertyKey, view.Alpha);
        }
        
        /// <summary>
        /// Appearing runs scale from DisappearScale up to full size and alpha from 0 to 1, each a
        /// factor of the view's current value.
        /// </summary>
        public override Animator OnAppear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues)
        {
            AnimationRange scale = new AnimationRange
            {
                Start = DisappearScale,
                End = FullSize
            };
            AnimationRange alpha = new AnimationRange
            {
                Start = Transparent,
                End = Opaque
            };

            return CreateAnimation(view, scale, alpha, startValues);
        }

        /// <summary>
        /// Disappearing mirrors OnAppear, going from full size and opaque down to DisappearScale
        /// and transparent.
        /// </summary>
        public override Animator OnDisappear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues)
        {
            AnimationRange scale = new AnimationRange
            {
                Start = FullSize,
                End = DisappearScale
            };
            AnimationRange alpha = new AnimationRange
            {
                Start = Opaque,
                End = Transparent
            };

            return CreateAnimation(view, scale, alpha, startValues);
        }

        /// <summary>
        /// Start and end are factors times the view's current values. For example, ScaleX 0.8 with
        /// DisappearScale 0.5 on appear gives a ScaleX start of 0.4 and an end of 0.8.
        /// </summary>
        private Animator CreateAnimation(View view, AnimationRange scale, AnimationRange alpha, TransitionValues values)
        {
            float initialScaleX = view.ScaleX;
            float initialScaleY = view.ScaleY;
            float initialAlpha = view.Alpha;

            float startScaleX = initialScaleX * scale.Start;
            float startScaleY = initialScaleY * scale.Start;
            float startAlpha = initialAlpha * alpha.Start;

            float endScaleX = initialScaleX * scale.End;
            float endScaleY = initialScaleY * scale.End;
            float endAlpha = initialAlpha * alpha.End;

            // A captured start value that differs from the current one (beyond epsilon) replaces
            // the computed start outright, ignoring scale.Start. A captured ScaleX of 0.6 against
            // a current 0.8 makes 0.6 the start.
            if (values != null)
            {
                if (GetFloat(values, ScaleXPropertyKey, out float startX) && !startX.EpsilonEquals(initialScaleX))
                {
                    startScaleX = startX;
                }

                if (GetFloat(values, ScaleYPropertyKey, out float startY) && !startY.EpsilonEquals(initialScaleY))
                {
                    startScaleY = startY;
                }

                if (GetFloat(values, AlphaPropertyKey, out float startA) && !startA.EpsilonEquals(initialAlpha))
                {
                    startAlpha = startA;
                }
            }

            // Pushes the start state onto the view before the animators are built, so the first
            // frame already matches it.
            SetValues(view, startScaleX, startScaleY, startAlpha);

            ObjectAnimator scaleXAnimator = ObjectAnimator.OfFloat(view, View.ScaleXs, startScaleX, endScaleX);
            ObjectAnimator scaleYAnimator = ObjectAnimator.OfFloat(view, View.ScaleYs, startScaleY, endScaleY);
            // Alpha is animated by property name, while the scales use View's Property objects.
            ObjectAnimator alphaAnimator = ObjectAnimator.OfFloat(view, AlphaProperty, startAlpha, endAlpha);
            // On its end the alpha listener restores initialAlpha, so even after a fade-out the
            // view's alpha is back to its original value.
            OloAnimatorListener alphaListener = new OloAnimatorListener()
            {
                AnimationStart = () =>
                {
                    OnAlphaAnimationStart(view);
                },
                AnimationEnd = () =>
                {
                    OnAlphaAnimationEnd(view, initialAlpha);
                }
            };
            alphaAnimator.AddListener(alphaListener);

            // Declared as null first so the TransitionEnd lambda can refer to the listener it
            // belongs to and remove it.
            OloTransitionListener listener = null;
            listener = new OloTransitionListener()
            {
                TransitionEnd = () =>
                {
                    // Restores all three original values once the whole transition ends, undoing
                    // any scale left by a disappear.
                    SetValues(view, initialScaleX, initialScaleY, initialAlpha);
                    RemoveListener(listener);
                }
            };
            // Adds a listener every time an animation is created; each removes itself at its end.
            base.AddListener(listener);

            // Playing them together makes scale and fade share one timeline.
            AnimatorSet set = new AnimatorSet();
            set.PlayTogether(scaleXAnimator, scaleYAnimator, alphaAnimator);
            return set;
        }

        private void SetValues(View view, float scaleX, float scaleY, float alpha)
        {
            view.ScaleX = scaleX;
            view.ScaleY = scaleY;
            view.Alpha = alpha;
        }

        /// <summary>
        /// Returns false with -1 when the lookup yields null; otherwise the cast expects the float
        /// that CaptureStartValues wrote.
        /// </summary>
        private bool GetFloat(TransitionValues values, string property, out float propertyValue)
        {
            propertyValue = -1;
            object value = values.Values[property];
            if (value == null)
            {
                return false;
            }

            propertyValue = (float)value;
            return true;
        }

        /// <summary>
        /// Together with OnAlphaAnimationEnd, this confines hardware rendering to the span of the
        /// fade.
        /// </summary>
        private void OnAlphaAnimationStart(View view)
        {
            view.EnableHardwareRendering(true);
        }

        private void OnAlphaAnimationEnd(View view, float alpha)
        {
            view.EnableHardwareRendering(false);
            view.Alpha = alpha;
        }
    }
}
