// Stand-in for Mono.Android's Android.Animation and Android.Views.Animations: animators and view animations jump to their end at once and fire their callbacks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    public interface ITypeEvaluator : IJavaObject
    {
        Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue);
    }

    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
    {
        public Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue) => fraction >= 1f ? endValue : startValue;
    }

    public class FloatEvaluator : Java.Lang.Object, ITypeEvaluator
    {
        public Java.Lang.Object Evaluate(float fraction, Java.Lang.Object startValue, Java.Lang.Object endValue) => fraction >= 1f ? endValue : startValue;
    }

    /// <summary>An animation over time; Start jumps to the end: start callbacks at once, end values applied and end callbacks posted.</summary>
    public abstract class Animator : Java.Lang.Object
    {
        private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();
        private bool _running;

        protected Animator()
        {
        }

        protected Animator(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual long Duration { get; set; } = 300;

        public virtual long StartDelay { get; set; }

        public virtual bool IsRunning => _running;

        public virtual bool IsStarted => _running;

        public ITimeInterpolator Interpolator { get; private set; }

        public IList<IAnimatorListener> Listeners => _listeners.ToList();

        public event EventHandler AnimationStart;

        public event EventHandler AnimationEnd;

        public event EventHandler AnimationCancel;

        public event EventHandler AnimationRepeat;

        public void AddListener(IAnimatorListener listener) => _listeners.Add(listener);

        public void RemoveListener(IAnimatorListener listener) => _listeners.Remove(listener);

        public void RemoveAllListeners() => _listeners.Clear();

        public virtual Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public virtual void SetInterpolator(ITimeInterpolator value) => Interpolator = value;

        public virtual void SetTarget(Java.Lang.Object target)
        {
        }

        public virtual void Start()
        {
            _running = true;
            foreach (var listener in _listeners.ToList())
            {
                listener.OnAnimationStart(this);
            }
            AnimationStart?.Invoke(this, EventArgs.Empty);
            AndroidHost.Post(() =>
            {
                if (!_running)
                {
                    return;
                }
                Finish();
            });
        }

        public virtual void End()
        {
            if (_running)
            {
                Finish();
            }
        }

        public virtual void Cancel()
        {
            if (!_running)
            {
                return;
            }
            foreach (var listener in _listeners.ToList())
            {
                listener.OnAnimationCancel(this);
            }
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            Finish();
        }

        /// <summary>Puts the animated values at their end.</summary>
        internal virtual void ApplyEnd()
        {
        }

        private void Finish()
        {
            _running = false;
            ApplyEnd();
            foreach (var listener in _listeners.ToList())
            {
                listener.OnAnimationEnd(this);
            }
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationRepeat(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }

    public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationCancel(Animator animation) { }
        public virtual void OnAnimationEnd(Animator animation) { }
        public virtual void OnAnimationRepeat(Animator animation) { }
        public virtual void OnAnimationStart(Animator animation) { }
    }

    public class ValueAnimator : Animator
    {
        private object[] _values = new object[0];

        public ValueAnimator()
        {
        }

        public int RepeatCount { get; set; }

        public ValueAnimatorRepeatMode RepeatMode { get; set; }

        public ITypeEvaluator Evaluator { get; private set; }

        public Java.Lang.Object AnimatedValue { get; private set; }

        public float AnimatedFraction { get; private set; }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public void SetEvaluator(ITypeEvaluator value) => Evaluator = value;

        public void SetFloatValues(params float[] values) => _values = values.Cast<object>().ToArray();

        public void SetIntValues(params int[] values) => _values = values.Cast<object>().ToArray();

        public static ValueAnimator OfFloat(params float[] values)
        {
            var animator = new ValueAnimator();
            animator.SetFloatValues(values);
            return animator;
        }

        public static ValueAnimator OfInt(params int[] values)
        {
            var animator = new ValueAnimator();
            animator.SetIntValues(values);
            return animator;
        }

        public static ValueAnimator OfArgb(params int[] values) => OfInt(values);

        public override Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        internal object LastValue => _values.Length > 0 ? _values[_values.Length - 1] : null;

        internal override void ApplyEnd()
        {
            var last = LastValue;
            AnimatedFraction = 1f;
            AnimatedValue = last is float f ? (Java.Lang.Object)f : last is int i ? (Java.Lang.Object)i : null;
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }

    public enum ValueAnimatorRepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    /// <summary>Animates a property of a target; at the end the property holds the last value.</summary>
    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object _target;
        private string _propertyName;
        private Property _property;
        private bool _argb;

        public Java.Lang.Object Target => _target;

        public string PropertyName => _propertyName ?? _property?.Name;

        public override void SetTarget(Java.Lang.Object target) => _target = target;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            var animator = new ObjectAnimator { _target = target, _propertyName = propertyName };
            animator.SetFloatValues(values);
            return animator;
        }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, Property property, params float[] values)
        {
            var animator = new ObjectAnimator { _target = target, _property = property };
            animator.SetFloatValues(values);
            return animator;
        }

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator { _target = target, _propertyName = propertyName };
            animator.SetIntValues(values);
            return animator;
        }

        public static ObjectAnimator OfArgb(Java.Lang.Object target, string propertyName, params int[] values)
        {
            var animator = new ObjectAnimator { _target = target, _propertyName = propertyName, _argb = true };
            animator.SetIntValues(values);
            return animator;
        }

        public new ObjectAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        internal override void ApplyEnd()
        {
            base.ApplyEnd();
            var last = LastValue;
            if (_target == null || last == null)
            {
                return;
            }
            if (_property != null)
            {
                _property.Set(_target, last is float f ? (Java.Lang.Object)f : (Java.Lang.Object)(int)last);
                return;
            }
            if (string.IsNullOrEmpty(_propertyName))
            {
                return;
            }
            var pascal = char.ToUpperInvariant(_propertyName[0]) + _propertyName.Substring(1);
            var type = _target.GetType();
            var setter = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Set" + pascal && m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType));
            if (setter != null)
            {
                setter.Invoke(_target, new[] { Convert(last, setter.GetParameters()[0].ParameterType) });
                return;
            }
            var property = type.GetProperty(pascal, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite && Accepts(property.PropertyType))
            {
                property.SetValue(_target, Convert(last, property.PropertyType));
            }
        }

        private static bool Accepts(Type type) => type == typeof(float) || type == typeof(int) || type == typeof(Color) || type == typeof(double);

        private object Convert(object value, Type type)
        {
            if (type == typeof(Color))
            {
                return new Color(System.Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Several animators run as one.</summary>
    public sealed class AnimatorSet : Animator
    {
        private readonly List<Animator> _children = new List<Animator>();

        public IList<Animator> ChildAnimations => _children.ToList();

        public void PlayTogether(params Animator[] items) => _children.AddRange(items.Where(i => i != null));

        public void PlayTogether(ICollection<Animator> items) => _children.AddRange(items.Where(i => i != null));

        public void PlaySequentially(params Animator[] items) => _children.AddRange(items.Where(i => i != null));

        public Builder Play(Animator anim)
        {
            _children.Add(anim);
            return new Builder(this);
        }

        public override Animator SetDuration(long duration)
        {
            Duration = duration;
            foreach (var child in _children)
            {
                child.SetDuration(duration);
            }
            return this;
        }

        public override void Start()
        {
            foreach (var child in _children)
            {
                child.Start();
            }
            base.Start();
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly AnimatorSet _set;

            internal Builder(AnimatorSet set)
            {
                _set = set;
            }

            public Builder With(Animator anim)
            {
                _set._children.Add(anim);
                return this;
            }

            public Builder Before(Animator anim) => With(anim);

            public Builder After(Animator anim) => With(anim);

            public Builder After(long delay) => this;
        }
    }

    public enum LayoutTransitionType
    {
        ChangeAppearing = 0,
        ChangeDisappearing = 1,
        Appearing = 2,
        Disappearing = 3,
        Changing = 4,
    }

    /// <summary>Automatic layout-change animations of a ViewGroup (settings kept; nothing animates).</summary>
    public class LayoutTransition : Java.Lang.Object
    {
        private readonly HashSet<LayoutTransitionType> _enabled = new HashSet<LayoutTransitionType> { LayoutTransitionType.Appearing, LayoutTransitionType.Disappearing, LayoutTransitionType.ChangeAppearing, LayoutTransitionType.ChangeDisappearing };
        private readonly Dictionary<LayoutTransitionType, long> _durations = new Dictionary<LayoutTransitionType, long>();
        private readonly Dictionary<LayoutTransitionType, long> _delays = new Dictionary<LayoutTransitionType, long>();

        public void EnableTransitionType(LayoutTransitionType transitionType) => _enabled.Add(transitionType);

        public void DisableTransitionType(LayoutTransitionType transitionType) => _enabled.Remove(transitionType);

        public bool IsTransitionTypeEnabled(LayoutTransitionType transitionType) => _enabled.Contains(transitionType);

        public void SetDuration(long duration)
        {
            foreach (LayoutTransitionType type in Enum.GetValues(typeof(LayoutTransitionType)))
            {
                _durations[type] = duration;
            }
        }

        public void SetDuration(LayoutTransitionType transitionType, long duration) => _durations[transitionType] = duration;

        public void SetStartDelay(LayoutTransitionType transitionType, long delay) => _delays[transitionType] = delay;

        public long GetDuration(LayoutTransitionType transitionType) => _durations.TryGetValue(transitionType, out var d) ? d : 300;

        public long GetStartDelay(LayoutTransitionType transitionType) => _delays.TryGetValue(transitionType, out var d) ? d : 0;

        public void SetAnimator(LayoutTransitionType transitionType, Animator animator)
        {
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator
    {
        public virtual float GetInterpolation(float input) => input;
    }

    public class LinearInterpolator : BaseInterpolator
    {
    }

    public class AccelerateInterpolator : BaseInterpolator
    {
        public AccelerateInterpolator()
        {
        }

        public AccelerateInterpolator(float factor)
        {
        }
    }

    public class DecelerateInterpolator : BaseInterpolator
    {
        public DecelerateInterpolator()
        {
        }

        public DecelerateInterpolator(float factor)
        {
        }
    }

    public class AccelerateDecelerateInterpolator : BaseInterpolator
    {
    }

    public class OvershootInterpolator : BaseInterpolator
    {
        public OvershootInterpolator()
        {
        }

        public OvershootInterpolator(float tension)
        {
            Tension = tension;
        }

        public float Tension { get; } = 2f;
    }

    public class AnticipateOvershootInterpolator : BaseInterpolator
    {
        public AnticipateOvershootInterpolator()
        {
        }

        public AnticipateOvershootInterpolator(float tension)
        {
            Tension = tension;
        }

        public float Tension { get; } = 2f;
    }

    public class BounceInterpolator : BaseInterpolator
    {
    }

    public class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;

        public void Clear() => Alpha = 1f;
    }

    /// <summary>A view animation; StartAnimation runs it at once to its end (Initialize, ApplyTransformation(1), listeners).</summary>
    public abstract class Animation : Java.Lang.Object
    {
        private IAnimationListener _listener;

        protected Animation()
        {
        }

        protected Animation(Context context, IAttributeSet attrs)
        {
        }

        protected Animation(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual long Duration { get; set; }

        public long StartOffset { get; set; }

        public bool FillAfter { get; set; }

        public bool FillBefore { get; set; } = true;

        public int RepeatCount { get; set; }

        public RepeatMode RepeatMode { get; set; }

        public IInterpolator Interpolator { get; set; }

        public bool HasStarted { get; private set; }

        public bool HasEnded { get; private set; }

        public bool IsInitialized { get; private set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        public void SetAnimationListener(IAnimationListener listener) => _listener = listener;

        public void SetInterpolator(IInterpolator i) => Interpolator = i;

        public void SetInterpolator(Context context, int resID)
        {
        }

        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) => IsInitialized = true;

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }

        public virtual bool WillChangeBounds() => true;

        public virtual bool WillChangeTransformationMatrix() => true;

        public void Start() => HasStarted = false;

        public void StartNow() => HasStarted = false;

        public void Cancel() => HasEnded = true;

        public void Reset()
        {
            HasStarted = false;
            HasEnded = false;
        }

        /// <summary>Runs the animation on a view at once: start callbacks, the final frame, end callbacks (posted).</summary>
        internal void RunAtOnce(View view)
        {
            HasStarted = true;
            HasEnded = false;
            Initialize(view.Width, view.Height, (view.Parent as View)?.Width ?? view.Width, (view.Parent as View)?.Height ?? view.Height);
            _listener?.OnAnimationStart(this);
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            ApplyTransformation(1f, new Transformation());
            AndroidHost.Post(() =>
            {
                if (HasEnded)
                {
                    return;
                }
                HasEnded = true;
                _listener?.OnAnimationEnd(this);
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            });
        }

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }
    }

    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
            ToAlpha = toAlpha;
        }

        internal AlphaAnimation()
        {
        }

        public float ToAlpha { get; }
    }

    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
        }

        internal TranslateAnimation()
        {
        }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY)
        {
        }

        internal ScaleAnimation()
        {
        }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees)
        {
        }

        internal RotateAnimation()
        {
        }
    }

    public class AnimationSet : Animation
    {
        private readonly List<Animation> _animations = new List<Animation>();

        public AnimationSet(bool shareInterpolator)
        {
        }

        public IList<Animation> Animations => _animations;

        public void AddAnimation(Animation a) => _animations.Add(a);

        public override long Duration
        {
            get => _animations.Count == 0 ? base.Duration : _animations.Max(a => a.Duration);
            set => base.Duration = value;
        }
    }

    /// <summary>Loads view animations from the app's anim folder (kind and duration only).</summary>
    public class AnimationUtils : Java.Lang.Object
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            var file = ResourceStore.FindFile(id, "anim");
            if (file == null)
            {
                throw new Resources.NotFoundException("Animation resource ID #0x" + id.ToString("x"));
            }
            return FromElement(XDocument.Load(file).Root);
        }

        public static IInterpolator LoadInterpolator(Context context, int id) => new LinearInterpolator();

        public static long CurrentAnimationTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private static Animation FromElement(XElement element)
        {
            Animation animation;
            switch (element.Name.LocalName)
            {
                case "set":
                    var set = new AnimationSet(true);
                    foreach (var child in element.Elements())
                    {
                        set.AddAnimation(FromElement(child));
                    }
                    animation = set;
                    break;
                case "alpha":
                    animation = new AlphaAnimation();
                    break;
                case "translate":
                    animation = new TranslateAnimation();
                    break;
                case "scale":
                    animation = new ScaleAnimation();
                    break;
                default:
                    animation = new RotateAnimation();
                    break;
            }
            var duration = element.Attribute(XName.Get("duration", ResourceStore.AndroidNamespace))?.Value;
            if (duration != null && long.TryParse(ResourceStore.ResolveValue(duration, null), out var millis))
            {
                animation.Duration = millis;
            }
            return animation;
        }
    }
}
