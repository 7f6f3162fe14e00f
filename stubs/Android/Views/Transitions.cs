// Stand-in for Mono.Android's Android.Transitions: transitions are read from the app's transition folder and end at once (listeners told start and end).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
namespace Android.Transitions
{
    public class TransitionValues : Java.Lang.Object
    {
        public TransitionValues() { }
        public TransitionValues(View view) => View = view;
        public IDictionary<string, Java.Lang.Object> Values { get; set; } = new Dictionary<string, Java.Lang.Object>();
        public View View { get; set; }
    }
    public abstract class Transition : Java.Lang.Object
    {
        private readonly List<ITransitionListener> _listeners = new List<ITransitionListener>();
        private readonly List<int> _targetIds = new List<int>();
        private readonly List<View> _targets = new List<View>();
        private readonly HashSet<int> _excludedIds = new HashSet<int>();
        protected Transition() { }
        /// <summary>
        /// Only android:duration is read from the attributes; Android also reads startDelay,
        /// interpolator and matchOrder, which are ignored here.
        /// </summary>
        protected Transition(Context context, IAttributeSet attrs)
        {
            var duration = attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "duration");
            if (duration != null && long.TryParse(ResourceStore.ResolveValue(duration, null), out var millis)) { Duration = millis; }
        }
        protected Transition(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public long Duration { get; set; } = -1;
        public ITimeInterpolator Interpolator { get; private set; }
        /// <summary>
        /// Gives the short .NET type name such as Fade, unlike Android, whose name defaults to the
        /// full Java class name.
        /// </summary>
        public string Name => GetType().Name;
        public IList<View> Targets => _targets.ToList();
        public virtual Transition AddListener(ITransitionListener listener)
        {
            _listeners.Add(listener);
            return this;
        }
        public virtual Transition RemoveListener(ITransitionListener listener)
        {
            _listeners.Remove(listener);
            return this;
        }
        public virtual Transition AddTarget(View target)
        {
            _targets.Add(target);
            return this;
        }
        public virtual Transition AddTarget(int targetId)
        {
            _targetIds.Add(targetId);
            return this;
        }
        public virtual Transition ExcludeTarget(int targetId, bool exclude)
        {
            if (exclude) { _excludedIds.Add(targetId); }
            else { _excludedIds.Remove(targetId); }
            return this;
        }
        public virtual Transition SetInterpolator(ITimeInterpolator interpolator)
        {
            Interpolator = interpolator;
            return this;
        }
        public abstract void CaptureStartValues(TransitionValues transitionValues);
        /// <summary>
        /// No animator runs and no values are captured: start listeners hear at once, end listeners
        /// on a later queue turn, so Duration, Interpolator, targets and exclusions change nothing.
        /// </summary>
        internal virtual void RunAtOnce()
        {
            foreach (var listener in _listeners.ToList()) { listener.OnTransitionStart(this); }
            AndroidHost.Post(() =>
            {
                foreach (var listener in _listeners.ToList()) { listener.OnTransitionEnd(this); }
            });
        }
        public interface ITransitionListener : IJavaObject
        {
            void OnTransitionEnd(Transition transition);
            void OnTransitionStart(Transition transition);
        }
    }
    [Flags]
    public enum VisibilityMode
    {
        In = 1,
        Out = 2,
    }
    public abstract class Visibility : Transition
    {
        protected Visibility() { }
        protected Visibility(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Visibility(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public VisibilityMode Mode { get; set; } = VisibilityMode.In | VisibilityMode.Out;
        public override void CaptureStartValues(TransitionValues transitionValues)
        {
            if (transitionValues?.View != null) { transitionValues.Values["android:visibility:visibility"] = (int)transitionValues.View.Visibility; }
        }
        public virtual Animator OnAppear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues) => null;
        public virtual Animator OnDisappear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues) => null;
    }
    /// <summary>
    /// Fade and Slide create no animator here and have only the inflation constructor, unlike
    /// Android, where both have parameterless constructors and return animators when views appear
    /// or disappear.
    /// </summary>
    public class Fade : Visibility
    {
        public Fade(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public class Slide : Visibility
    {
        public Slide(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public class ChangeBounds : Transition
    {
        public ChangeBounds(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public override void CaptureStartValues(TransitionValues transitionValues) { }
    }
    public enum TransitionOrdering
    {
        Together = 0,
        Sequential = 1,
    }
    public class TransitionSet : Transition
    {
        private readonly List<Transition> _transitions = new List<Transition>();
        public TransitionSet() { }
        public TransitionSet(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var ordering = attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "transitionOrdering");
            Ordering = ordering == "sequential" ? TransitionOrdering.Sequential : TransitionOrdering.Together;
        }
        public TransitionOrdering Ordering { get; private set; }
        public TransitionSet AddTransition(Transition transition)
        {
            _transitions.Add(transition);
            return this;
        }
        public new TransitionSet AddListener(ITransitionListener listener)
        {
            base.AddListener(listener);
            return this;
        }
        public override void CaptureStartValues(TransitionValues transitionValues) { }
        /// <summary>
        /// Ordering has no effect: every child starts at once, before the set itself, whether
        /// together or sequential.
        /// </summary>
        internal override void RunAtOnce()
        {
            foreach (var child in _transitions) { child.RunAtOnce(); }
            base.RunAtOnce();
        }
    }
    /// <summary>
    /// Holds no children here, unlike Android, whose AutoTransition is sequential: fade out, change
    /// bounds, fade in.
    /// </summary>
    public class AutoTransition : TransitionSet
    {
        public AutoTransition() { }
        public AutoTransition(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public class TransitionInflater : Java.Lang.Object
    {
        private readonly Context _context;
        private TransitionInflater(Context context) => _context = context;
        public static TransitionInflater From(Context context) => new TransitionInflater(context);
        public Transition InflateTransition(int resource)
        {
            var file = ResourceStore.FindFile(resource, "transition");
            if (file == null)
            {
                throw new Resources.NotFoundException("Transition resource ID #0x" + resource.ToString("x") + " (" + AndroidHost.GetResourceName(resource) + ")");
            }
            return Create(XDocument.Load(file).Root);
        }
        private Transition Create(XElement element)
        {
            var attrs = new XmlAttributeSet(element.Name.LocalName);
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                attrs.Add(attribute.Name.NamespaceName, attribute.Name.LocalName, attribute.Value);
            }
            Transition transition;
            switch (element.Name.LocalName)
            {
                case "transitionSet":
                    var set = new TransitionSet(_context, attrs);
                    foreach (var child in element.Elements().Where(e => e.Name.LocalName != "targets")) { set.AddTransition(Create(child)); }
                    transition = set;
                    break;
                case "fade":
                    transition = new Fade(_context, attrs);
                    break;
                case "slide":
                    transition = new Slide(_context, attrs);
                    break;
                case "changeBounds":
                    transition = new ChangeBounds(_context, attrs);
                    break;
                case "autoTransition":
                    transition = new AutoTransition(_context, attrs);
                    break;
                case "transition":
                    transition = CreateByClass(element.Attribute("class")?.Value, attrs);
                    break;
                // Any other tag is treated as a class name, unlike Android, which throws for an
                // unknown tag; built-in tags such as explode also land here.
                default:
                    transition = CreateByClass(element.Name.LocalName, attrs);
                    break;
            }
            // Only targetId is read from targets; Android's other target attributes such as
            // excludeId, targetClass and targetName are ignored.
            var targets = element.Element("targets");
            if (targets != null)
            {
                foreach (var target in targets.Elements("target"))
                {
                    var id = target.Attribute(XName.Get("targetId", ResourceStore.AndroidNamespace))?.Value;
                    if (id != null) { transition.AddTarget(LayoutInflater.ResolveIdReference(id)); }
                }
            }
            return transition;
        }
        private Transition CreateByClass(string className, IAttributeSet attrs)
        {
            if (className == null) { throw new InflateException("transition without class"); }
            var key = className.Replace('$', '.').ToLowerInvariant();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = LayoutInflater.LoadableTypes(assembly).FirstOrDefault(t => typeof(Transition).IsAssignableFrom(t) && !t.IsAbstract && t.FullName != null && t.FullName.Replace('+', '.').ToLowerInvariant() == key);
                if (type != null)
                {
                    var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                    return ctor != null ? (Transition)ctor.Invoke(new object[] { _context, attrs }) : (Transition)Activator.CreateInstance(type);
                }
            }
            throw new InflateException("Could not instantiate transition class " + className);
        }
    }
    public class TransitionManager : Java.Lang.Object
    {
        public static void BeginDelayedTransition(ViewGroup sceneRoot) => BeginDelayedTransition(sceneRoot, new AutoTransition());
        private static readonly HashSet<ViewGroup> Pending = new HashSet<ViewGroup>();
        // Runs on the next queue turn, after the caller's changes; a scene root with one pending ignores more, as on Android.
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition)
        {
            if (!Pending.Add(sceneRoot)) { return; }
            AndroidHost.Post(() =>
            {
                Pending.Remove(sceneRoot);
                (transition ?? new AutoTransition()).RunAtOnce();
            });
        }
    }
}
