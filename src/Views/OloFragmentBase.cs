/*
 * Base for fragments that inflate their layout through MvvmCross bindings. The binding context is
 * ensured in OnCreate, before OnCreateView uses it to inflate LayoutId. Every transition animation
 * turns hardware rendering on for the extended toolbar frame and the fragment's view while it
 * runs, then off when it ends, and unhooks its handlers afterwards.
 */
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using AppCore.ViewModels.Base;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Localization;
using Android.OS;
using Android.Util;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using MvvmCross.Binding.BindingContext;
using Android.Views.Animations;
using Android.Content;

namespace AppCoreUI.Droid.Views
{
    public abstract class OloFragmentBase : MvxFragment
    {
        protected IMvxLanguageBinder Language
        {
            // Resolved from the container on every access instead of being cached.
            get { return Mvx.Resolve<IMvxLanguageBinder>(); }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.EnsureBindingContextIsSet(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // The base call gets a null container and its result is discarded. The returned view
            // comes from BindingInflate, with the container passed for layout parameters and
            // attachToRoot false, because the fragment manager attaches the view itself.
            base.OnCreateView(inflater, null, savedInstanceState);

            return this.BindingInflate(LayoutId, container, false);
        }

        public override Animation OnCreateAnimation(int transit, bool enter, int nextAnim)
        {
            Animation animation = base.OnCreateAnimation(transit, enter, nextAnim);

            // When the base supplies no animation but a resource id was given, the resource is
            // loaded directly; a zero id means no animation at all.
            if (animation == null && nextAnim != 0)
            {
                animation = AnimationUtils.LoadAnimation(Activity, nextAnim);
            }

            if (animation != null)
            {
                animation.AnimationStart += OnAnimationStart;
                animation.AnimationEnd += OnAnimationEnd;
            }

            return animation;
        }

        protected string GetLanguage(string key)
        {
            return Language.GetText(key);
        }

        protected string GetLanguage(string key, params object[] args)
        {
            return Language.GetText(key, args);
        }

        private void OnAnimationStart(object sender, Animation.AnimationStartEventArgs e)
        {
            if (Activity != null)
            {
                Activity.FindViewById(Resource.Id.ExtendedToolbarContentFrame).EnableHardwareRendering(true);
            }
            if (View != null)
            {
                View.EnableHardwareRendering(true);
            }
        }

        private void OnAnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            if (Activity != null)
            {
                Activity.FindViewById(Resource.Id.ExtendedToolbarContentFrame).EnableHardwareRendering(false);
            }
            if (View != null)
            {
                View.EnableHardwareRendering(false);
            }
            // Handlers are removed after the first run, so the animation object no longer refers
            // to this fragment.
            e.Animation.AnimationStart -= OnAnimationStart;
            e.Animation.AnimationEnd -= OnAnimationEnd;
        }

        /// <summary>
        /// Each subclass supplies the layout that OnCreateView inflates.
        /// </summary>
        abstract protected int LayoutId { get; }
        
        new protected ViewModelBase ViewModel
        {
            get { return (ViewModelBase)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
