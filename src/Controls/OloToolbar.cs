/*
 * Toolbar that shows its title and an optional navigation button in its own title container, and
 * can animate from one title and icon to another. TransitionTo either writes to the current views
 * directly or, when a transition hint is set and a title is already shown, fills a second
 * container and swaps it into the switcher under a delayed transition. OnTransitionEnd then
 * exchanges the current and new references so the pair is reused. When the animateNavigation
 * attribute is set, the standard navigation icon, description and click listener are suppressed
 * and the custom button, raising AnimatedNavigationClick, takes their place. View references are
 * looked up in OnFinishInflate, so title and navigation members need inflation to have finished
 * first.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Transitions;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCoreUI.Droid.Animations;
using AppCoreUI.DroidResources;
using MvvmCross.Platform;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Views;

namespace AppCoreUI.Droid.Controls
{
    public class OloToolbar : Android.Support.V7.Widget.Toolbar, IAnimatedToolbar, ITitleBar
    {
        /// <summary>
        /// Parent in which title containers are swapped; the delayed transition is scoped to it.
        /// </summary>
        private ViewGroup _switchContainer;
        /// <summary>
        /// The container on screen. Its counterpart below is created on first animated use and
        /// becomes current when a transition ends.
        /// </summary>
        private ViewGroup _currentTitleContainer;
        private ViewGroup _newTitleContainer;

        private TextView _currentTitle;
        private TextView _newTitle;
        
        private Space _currentTitleSpacer;
        private Space _newTitleSpacer;
        
        private ImageButton _currentAnimatedNavigation;
        private ImageButton _newAnimatedNavigation;

        /// <summary>
        /// True from the start of an animated TransitionTo until OnTransitionEnd. The focus helpers
        /// use it to pick the incoming views.
        /// </summary>
        private bool _titleIsTranistioning;
        /// <summary>
        /// Read once from layout attributes in Init; when false, the base navigation behavior is
        /// left untouched.
        /// </summary>
        private bool _animateNavigation;
        
        private ILoadingIndicatorDisplay _loadingIndicator;

        private const int DelayMiliSeconds = 800;
        
        public event EventHandler AnimatedNavigationClick;

        public OloToolbar(Context context) : base(context) { Init(context, null); }
        public OloToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { Init(context, attrs); }
        public OloToolbar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Init(context, attrs); }
        protected OloToolbar(IntPtr javaRef, Android.Runtime.JniHandleOwnership transfer) : base(javaRef, transfer) { }

        /// <summary>
        /// Reports no start inset while animated navigation is on, so title content is not pushed
        /// in by the inset for the standard navigation button.
        /// </summary>
        public override int ContentInsetStart => _animateNavigation ? 0 : base.ContentInsetStart;

        public override Drawable NavigationIcon
        {
            // In animated mode the base icon reads as null and setting it is ignored, so the
            // standard navigation button never appears.
            get { return _animateNavigation ? null : base.NavigationIcon; }
            set { if (!_animateNavigation) base.NavigationIcon = value; }
        }

        public override void InflateMenu(int resId) 
        {
            base.InflateMenu(resId);
            // Applied after inflation so the newly inflated items exist.
            this.SetupMenuAccessibility(Menu);
        }
            

        public override Java.Lang.ICharSequence NavigationContentDescriptionFormatted
        {
            get { return _animateNavigation ? null : base.NavigationContentDescriptionFormatted; }
            set { if (!_animateNavigation) base.NavigationContentDescriptionFormatted = value; }
        }

        public override Java.Lang.ICharSequence TitleFormatted
        {
            // The title lives in the custom title TextView, not in the base Toolbar title.
            get { return _currentTitle.TextFormatted; }
            set
            {
                // A null value clears the title.
                if (CurrentTitle != value?.ToString())
                {
                    _currentTitle.TextFormatted = value;
                }
            }
        }

        public string CurrentTitle
        {
            get { return _currentTitle.Text; }
            set
            {
                // Equal values are skipped so the TextView is not reset when the title is
                // unchanged.
                if (CurrentTitle != value)
                    _currentTitle.Text = value;
            }
        }

        private Drawable _animatedNavigationIcon;
        public Drawable AnimatedNavigationIcon
        {
            get { return _animatedNavigationIcon; }
            set
            {
                // The button and spacer are mutually exclusive: an icon shows the button and hides
                // the spacer, and null does the reverse.
                _animatedNavigationIcon = value;
                _currentAnimatedNavigation.SetImageDrawable(value);
                _currentAnimatedNavigation.Visibility = value == null ? ViewStates.Gone : ViewStates.Visible;
                _currentTitleSpacer.Visibility = value == null ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public string AnimatedNavigationContentDescription
        {
            get { return _currentAnimatedNavigation.ContentDescription; }
            set { _currentAnimatedNavigation.ContentDescription = value; }
        }

        private TransitionNavigationHint _transitionHint;
        public TransitionNavigationHint TransitionHint
        {
            get { return _transitionHint; }
            set { _transitionHint = value; }
        }
        
        /// <summary>
        /// Animation needs a direction hint and a non-blank title already shown. Both None and the
        /// enum's default value count as no hint, and then TransitionTo updates in place.
        /// </summary>
        private bool TransitionAllowed => TransitionHint != TransitionNavigationHint.None && 
                                          TransitionHint != default(TransitionNavigationHint) &&
                                          !string.IsNullOrWhiteSpace(_currentTitle.Text);
        
        public override void SetTitle(int resId) 
        {
            // Routes resource titles through CurrentTitle so they land in the custom TextView.
            CurrentTitle = Context.GetString(resId);
        }

        public override void SetNavigationContentDescription(int resId)
        {
            // In animated mode the base description and listener are ignored; callers use
            // AnimatedNavigationContentDescription and AnimatedNavigationClick instead.
            if (!_animateNavigation) base.SetNavigationContentDescription(resId);
        }

        public override void SetNavigationOnClickListener(IOnClickListener listener)
        {
            if (!_animateNavigation) base.SetNavigationOnClickListener(listener);
        }

        public void TransitionTo(string title, Drawable navigationIcon, string navigationContentDescription = null)
        {
            if (!TransitionAllowed)
            {
                // On this path a null description keeps the old one, while the animated path below
                // always assigns it.
                UpdateToolbar(title, navigationIcon, navigationContentDescription);
                return;
            }
            
            _titleIsTranistioning = true;
            EnsureNewTitleViewsExist();
            // Incoming views are filled before the transition starts, so they appear with their
            // final content.
            _newTitle.Text = title;
            // The backing field is set directly, because the property setter would alter the
            // outgoing views.
            _animatedNavigationIcon = navigationIcon;

            if (navigationIcon != null)
            {
                _newAnimatedNavigation.ContentDescription = navigationContentDescription;
                _newAnimatedNavigation.SetImageDrawable(navigationIcon);
                _newAnimatedNavigation.Visibility = ViewStates.Visible;
                _newTitleSpacer.Visibility = ViewStates.Gone;
            }
            else
            {
                _newAnimatedNavigation.Visibility = ViewStates.Gone;
                _newTitleSpacer.Visibility = ViewStates.Visible;
            }
            
            // OnTransitionEnd swaps the current and new references once the animation finishes.
            var transitionListener = new OloTransitionListener{ TransitionEnd = OnTransitionEnd};
            var transition = GetToolbarTransition().AddListener(transitionListener);
            // Records the switcher's current state, so the remove and add below are animated
            // rather than applied instantly.
            TransitionManager.BeginDelayedTransition(_switchContainer, transition);

            _switchContainer.RemoveView(_currentTitleContainer);
            // AddView throws if the child still has a parent, so the incoming container is
            // detached from any earlier parent first.
            var currentParent = _newTitleContainer.Parent as ViewGroup;
            currentParent?.RemoveView(_newTitleContainer);
            _switchContainer.AddView(_newTitleContainer);
        }

        public void SetAdaFocusOnTitle()
        {
            // During a transition the incoming title is the one that will remain, so focus goes
            // there.
            var title = _titleIsTranistioning ? _newTitle : _currentTitle;
            if (title == null) return;
            title.SetAdaFocus();
        }
        
        public void SetAdaFocusOnNavigation()
        {
            // If the navigation button that is or will be shown is hidden, focus falls back to the
            // title.
            var adaFocusOnTitle = _titleIsTranistioning && _newAnimatedNavigation.Visibility == ViewStates.Gone || 
                                  !_titleIsTranistioning && _currentAnimatedNavigation.Visibility == ViewStates.Gone;
            
            if (adaFocusOnTitle)
            {
                SetAdaFocusOnTitle();
                return;
            }
            
            var navigationButton = _titleIsTranistioning ? _newAnimatedNavigation : _currentAnimatedNavigation;
            if (navigationButton == null) return;
            navigationButton.SetAdaFocus();
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            
            // A missing switcher or title container ID makes the lookups below throw, since
            // FindViewById returns null.
            _switchContainer = FindViewById<ViewGroup>(Resource.Id.ToolbarTitleSwitcher);
            _currentTitleContainer = FindViewById<ViewGroup>(Resource.Id.TitleContainer);

            _currentTitle = _currentTitleContainer.FindViewById<TextView>(Resource.Id.ToolbarTitle);
            _currentTitleSpacer = _currentTitleContainer.FindViewById<Space>(Resource.Id.TitleSpace);
            _currentAnimatedNavigation = _currentTitleContainer.FindViewById<ImageButton>(Resource.Id.AnimatedNavigationIcon);
            // Subscribed here and removed in Dispose.
            _currentAnimatedNavigation.Click += OnAnimatedNavigationClicked;

            // Resolved from the MvvmCross container when inflation finishes.
            _loadingIndicator = Mvx.Resolve<ILoadingIndicatorDisplay>();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After swaps either reference may hold either button, so both are unsubscribed.
                if (_currentAnimatedNavigation != null)
                    _currentAnimatedNavigation.Click -= OnAnimatedNavigationClicked;
                
                if (_newAnimatedNavigation != null)
                    _newAnimatedNavigation.Click -= OnAnimatedNavigationClicked;
            }
            
            base.Dispose(disposing);
        }

        private TransitionSet GetToolbarTransition()
        {
            // Inflates transitions with the application context rather than the view's.
            var inflater = TransitionInflater.From(OloApp.AppContext);
            Transition incomingTransition = null;
            Transition outgoingTransition = null;

            switch (TransitionHint)
            {
                // Forward uses SlideRight for the incoming container and SlideLeft for the
                // outgoing one, and Reverse swaps them. Any other hint fades both.
                case TransitionNavigationHint.Forward:
                    incomingTransition = inflater.InflateTransition(Resource.Transition.SlideRight);
                    outgoingTransition = inflater.InflateTransition(Resource.Transition.SlideLeft);
                    break;
                case TransitionNavigationHint.Reverse:
                    incomingTransition = inflater.InflateTransition(Resource.Transition.SlideLeft);
                    outgoingTransition = inflater.InflateTransition(Resource.Transition.SlideRight);
                    break;
                default:
                    incomingTransition = inflater.InflateTransition(Resource.Transition.Fade);
                    outgoingTransition = inflater.InflateTransition(Resource.Transition.Fade);
                    break;
            }
            
            // Each transition targets only its own container, so the incoming and outgoing views
            // can animate differently.
            incomingTransition.AddTarget(_newTitleContainer);
            outgoingTransition.AddTarget(_currentTitleContainer);
            
            var transitionSet = new TransitionSet();
            transitionSet.AddTransition(incomingTransition);
            transitionSet.AddTransition(outgoingTransition);

            return transitionSet;
        }
        
        /// <summary>
        /// Swaps the current and new view references instead of discarding them, so the outgoing
        /// container is reused as the next incoming one without reinflating. A TransitionTo made
        /// while one runs fills the same incoming views, so only the first end swaps.
        /// </summary>
        private void OnTransitionEnd()
        {
            if (!_titleIsTranistioning) return;

            var temp = _currentTitleContainer;
            var tempTitle = _currentTitle;
            var tempNavigation = _currentAnimatedNavigation;
            var tempSpacer = _currentTitleSpacer;
            
            _currentTitleContainer = _newTitleContainer;
            _currentTitle = _newTitle;
            _currentAnimatedNavigation = _newAnimatedNavigation;
            _currentTitleSpacer = _newTitleSpacer;
            
            _newTitleContainer = temp;
            _newTitle = tempTitle;
            _newAnimatedNavigation = tempNavigation;
            _newTitleSpacer = tempSpacer;

            // Resetting the hint means a later TransitionTo without a new hint updates in place
            // instead of animating.
            TransitionHint = TransitionNavigationHint.None;
            
            _titleIsTranistioning = false;
        }

        private void UpdateToolbar(string title, Drawable navigationIcon, string navigationContentDescription)
        {
            CurrentTitle = title;
            AnimatedNavigationIcon = navigationIcon;
            // A null description leaves the previous one in place.
            if (navigationContentDescription != null) AnimatedNavigationContentDescription = navigationContentDescription;
        }
        
        private void Init(Context context, IAttributeSet attrs)
        {
            _titleIsTranistioning = false;
            TransitionHint = TransitionNavigationHint.None;
            // Without attributes, such as when built from code, animated navigation stays off.
            if (context == null || attrs == null)
            {
                _animateNavigation = false;
                return;
            }
            
            var styleable = context.ObtainStyledAttributes(attrs, Resource.Styleable.OloToolbar, 0, 0);
            _animateNavigation = styleable.GetBoolean(Resource.Styleable.OloToolbar_animateNavigation, false);
            
            // Releases the TypedArray once the value has been read.
            styleable.Recycle();
        }

        /// <summary>
        /// Create a new view to transition to if needed
        /// </summary>
        private void EnsureNewTitleViewsExist()
        {
            if (_newTitleContainer != null) return;

            // Passing the switcher supplies layout parameters without attaching the container;
            // TransitionTo attaches it.
            _newTitleContainer = LayoutInflater.From(Context).Inflate(Resource.Layout.Control_Toolbar_Title, _switchContainer, false) as ViewGroup;
            _newTitle = _newTitleContainer.FindViewById<TextView>(Resource.Id.ToolbarTitle);
            _newTitleSpacer = _newTitleContainer.FindViewById<Space>(Resource.Id.TitleSpace);
            _newAnimatedNavigation = _newTitleContainer.FindViewById<ImageButton>(Resource.Id.AnimatedNavigationIcon);
            // Uses the same handler as the current button, so clicks still route correctly after
            // the references swap.
            _newAnimatedNavigation.Click += OnAnimatedNavigationClicked;
        }

        private void OnAnimatedNavigationClicked(object sender, EventArgs e)
        {
            AnimatedNavigationClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
