// Stand-in for Mono.Android's Android.Views.Animations: view animations jump to their end at once and fire their callbacks.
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
namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }
    public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator
    {
    }
    public class OvershootInterpolator : BaseInterpolator
    {
        public OvershootInterpolator(float tension) => Tension = tension;
        public float Tension { get; } = 2f;
    }
    public class AnticipateOvershootInterpolator : BaseInterpolator
    {
        public AnticipateOvershootInterpolator(float tension) => Tension = tension;
        public float Tension { get; } = 2f;
    }
    public class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;
    }
    public abstract class Animation : Java.Lang.Object
    {
        private IAnimationListener _listener;
        protected Animation() { }
        protected Animation(Context context, IAttributeSet attrs) { }
        protected Animation(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual long Duration { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }
        public bool IsInitialized { get; private set; }
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) => IsInitialized = true;
        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
        public virtual bool WillChangeBounds() => true;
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
                if (HasEnded) { return; }
                HasEnded = true;
                _listener?.OnAnimationEnd(this);
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            });
        }
        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationStart(Animation animation);
        }
        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) => Animation = animation;
            public Animation Animation { get; }
        }
        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) => Animation = animation;
            public Animation Animation { get; }
        }
    }
    public class AlphaAnimation : Animation
    {
        /// <summary>
        /// Takes no from/to alpha and keeps the empty ApplyTransformation, unlike Android's
        /// AlphaAnimation, which takes fromAlpha and toAlpha and sets the computed alpha.
        /// </summary>
        internal AlphaAnimation() { }
    }
    public class AnimationSet : Animation
    {
        private readonly List<Animation> _animations = new List<Animation>();
        public AnimationSet(bool shareInterpolator) { }
        public void AddAnimation(Animation a) => _animations.Add(a);
        public override long Duration
        {
            // With any children, a duration set on the set itself is ignored here, while Android
            // returns an explicitly set duration and uses the longest child only otherwise.
            get { return _animations.Count == 0 ? base.Duration : _animations.Max(a => a.Duration); }
            set { base.Duration = value; }
        }
    }
    public class AnimationUtils : Java.Lang.Object
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            var file = ResourceStore.FindFile(id, "anim");
            if (file == null) { throw new Resources.NotFoundException("Animation resource ID #0x" + id.ToString("x")); }
            return FromElement(XDocument.Load(file).Root);
        }
        private static Animation FromElement(XElement element)
        {
            Animation animation;
            switch (element.Name.LocalName)
            {
                case "set":
                    var set = new AnimationSet(true);
                    foreach (var child in element.Elements()) { set.AddAnimation(FromElement(child)); }
                    animation = set;
                    break;
                case "alpha":
                    animation = new AlphaAnimation();
                    break;
                // Tags such as translate or scale also become an AlphaAnimation here, whereas
                // Android builds the matching animation class and throws on an unknown tag.
                default:
                    animation = new AlphaAnimation();
                    break;
            }
            var duration = element.Attribute(XName.Get("duration", ResourceStore.AndroidNamespace))?.Value;
            if (duration != null && long.TryParse(ResourceStore.ResolveValue(duration, null), out var millis)) { animation.Duration = millis; }
            return animation;
        }
    }
}
