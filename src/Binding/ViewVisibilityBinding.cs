using Android.Views;
using AppCore;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Binding.Extensions;
using MvvmCross.Localization;
using MvvmCross.Platform;
using System;

namespace AppCoreUI.Droid.Binding
{
    /// <summary>
    /// Shows or hides the view, and when its tag starts with "announce:", announces the change
    /// through the screen reader.
    /// </summary>
    public class ViewVisibilityBinding : MvxBaseViewVisibleBinding
    {
        private const string AnnounceTagSeparator = ":";
        
        private const string AnnounceTagPrefix = "announce" + AnnounceTagSeparator;
        private IMvxLanguageBinder _language;

        public ViewVisibilityBinding(View view, bool collapsedIsGone = true) : base(view)
        {
            CollapsedIsGone = collapsedIsGone;
            _language = Mvx.Resolve<IMvxLanguageBinder>();
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        private bool CollapsedIsGone { get; }

        protected override void SetValueImpl(object target, object value)
        {
            // Anything false is hidden as Gone, or as Invisible when collapsedIsGone is false.
            var setVisible = value.ConvertToBoolean();
            ViewStates previousState = View.Visibility;
            ViewStates newState = setVisible ? ViewStates.Visible : GetCollapsedState();

            if (ShouldAnnounce(previousState, newState, GetAdaAnnounceKey()))
            {
                string fallbackTextKey = newState == ViewStates.Visible ? "Ada_ViewVisibilityChange_Visible" : "Ada_ViewVisibilityChange_Hidden";
                // The tag key is looked up in the language binder, with the generic visible or
                // hidden text as fallback.
                Mvx.Resolve<IAccessibilityManager>().Announcement(_language.GetText(GetAdaAnnounceKey(), _language.GetText(fallbackTextKey)));
            }

            View.Visibility = newState;
        }

        /// <summary>
        /// Get the Key to be used from Language Binder to Announce the View's status
        /// to Accessibility Service..
        /// </summary>
        private string GetAdaAnnounceKey()
        {
            if (View.Tag == null)
            {
                return string.Empty;
            }

            // A non-string tag throws here.
            var tag = (string) View.Tag;
            if (!tag.StartsWith(AnnounceTagPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            // Only the prefix itself is removed, so "announce:ordered" becomes "ordered".
            return tag.Substring(AnnounceTagPrefix.Length);
        }

        /// <summary>
        /// Verify when target View should Announce its status.
        /// </summary>
        private bool ShouldAnnounce(ViewStates currentState, ViewStates newState, string announceKey)
        {
            if (string.IsNullOrEmpty(announceKey))
            {
                return false;
            }

            // Don't announce if same as before.
            if (newState == currentState)
            {
                return false;
            }
            
            // Because I realized that this Visibility Binding is called before the target View
            // is LaidOut, I had to catch when it is visible to announce the status.
            if (View.IsLaidOut == false && newState == ViewStates.Visible)
            {
                return true;
            }

            return View.IsLaidOut;
        }

        /// <summary>
        /// Gone frees the layout space; Invisible keeps it.
        /// </summary>
        private ViewStates GetCollapsedState()
        {
            return CollapsedIsGone ? ViewStates.Gone : ViewStates.Invisible;
        }
    }
}
