// Stand-in for Mono.Android's Android.Animation: animators jump to their end at once and fire their callbacks.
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
    }
    public interface ITypeEvaluator : IJavaObject
    {
    }
    public class ArgbEvaluator : Java.Lang.Object, ITypeEvaluator
    {
    }
    public abstract class Animator : Java.Lang.Object
    {
        private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();
        private bool _running;
        protected Animator() { }
        protected Animator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual long Duration { get; set; } = 300;
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public void AddListener(IAnimatorListener listener) => _listeners.Add(listener);
        /// <summary>
        /// No frames run here and Duration is ignored: the end value is applied in one posted step
        /// after the start callbacks, whereas Android animates over Duration frame by frame.
        /// </summary>
        public virtual void Start()
        {
            _running = true;
            foreach (var listener in _listeners.ToList()) { listener.OnAnimationStart(this); }
            AnimationStart?.Invoke(this, EventArgs.Empty);
            AndroidHost.Post(() =>
            {
                if (!_running) { return; }
                Finish();
            });
        }
        internal virtual void ApplyEnd() { }
        private void Finish()
        {
            _running = false;
            ApplyEnd();
            foreach (var listener in _listeners.ToList()) { listener.OnAnimationEnd(this); }
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }
        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationEnd(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }
    public class ValueAnimator : Animator
    {
        private object[] _values = new object[0];
        public ValueAnimator() { }
        public ITypeEvaluator Evaluator { get; private set; }
        public Java.Lang.Object AnimatedValue { get; private set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public void SetEvaluator(ITypeEvaluator value) => Evaluator = value;
        public void SetFloatValues(params float[] values) => _values = values.Cast<object>().ToArray();
        public void SetIntValues(params int[] values) => _values = values.Cast<object>().ToArray();
        internal object LastValue => _values.Length > 0 ? _values[_values.Length - 1] : null;
        /// <summary>
        /// Update fires once, with the last value only, and Evaluator is never read, so
        /// ArgbEvaluator does not blend colours as it does on Android.
        /// </summary>
        internal override void ApplyEnd()
        {
            var last = LastValue;
            AnimatedValue = last is float f ? (Java.Lang.Object)f : last is int i ? (Java.Lang.Object)i : null;
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }
        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) => Animation = animation;
            public ValueAnimator Animation { get; }
        }
    }
    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object _target;
        private string _propertyName;
        private Property _property;
        private bool _argb;
        public Java.Lang.Object Target => _target;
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
        /// <summary>
        /// A target with no matching setter or writable property is left unchanged without notice,
        /// while Android logs that the setter was not found.
        /// </summary>
        internal override void ApplyEnd()
        {
            base.ApplyEnd();
            var last = LastValue;
            if (_target == null || last == null) { return; }
            if (_property != null)
            {
                _property.Set(_target, last is float f ? (Java.Lang.Object)f : (Java.Lang.Object)(int)last);
                return;
            }
            if (string.IsNullOrEmpty(_propertyName)) { return; }
            var pascal = char.ToUpperInvariant(_propertyName[0]) + _propertyName.Substring(1);
            var type = _target.GetType();
            var setter = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Set" + pascal && m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType));
            if (setter != null)
            {
                setter.Invoke(_target, new[] { Convert(last, setter.GetParameters()[0].ParameterType) });
                return;
            }
            var property = type.GetProperty(pascal, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite && Accepts(property.PropertyType)) { property.SetValue(_target, Convert(last, property.PropertyType)); }
        }
        private static bool Accepts(Type type) => type == typeof(float) || type == typeof(int) || type == typeof(Color) || type == typeof(double);
        private object Convert(object value, Type type)
        {
            if (type == typeof(Color)) { return new Color(System.Convert.ToInt32(value, CultureInfo.InvariantCulture)); }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
    public sealed class AnimatorSet : Animator
    {
        private readonly List<Animator> _children = new List<Animator>();
        public void PlayTogether(params Animator[] items) => _children.AddRange(items.Where(i => i != null));
        public override void Start()
        {
            foreach (var child in _children) { child.Start(); }
            base.Start();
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
    /// <summary>
    /// Transition types, durations and delays are only stored and nothing reads them, so layout
    /// changes are not animated as they are on Android.
    /// </summary>
    public class LayoutTransition : Java.Lang.Object
    {
        private readonly HashSet<LayoutTransitionType> _enabled = new HashSet<LayoutTransitionType> { LayoutTransitionType.Appearing, LayoutTransitionType.Disappearing, LayoutTransitionType.ChangeAppearing, LayoutTransitionType.ChangeDisappearing };
        private readonly Dictionary<LayoutTransitionType, long> _durations = new Dictionary<LayoutTransitionType, long>();
        private readonly Dictionary<LayoutTransitionType, long> _delays = new Dictionary<LayoutTransitionType, long>();
        public void EnableTransitionType(LayoutTransitionType transitionType) => _enabled.Add(transitionType);
        public void DisableTransitionType(LayoutTransitionType transitionType) => _enabled.Remove(transitionType);
        public void SetDuration(LayoutTransitionType transitionType, long duration) => _durations[transitionType] = duration;
        public void SetStartDelay(LayoutTransitionType transitionType, long delay) => _delays[transitionType] = delay;
    }
}
