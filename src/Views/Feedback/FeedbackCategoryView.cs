/*
 * Fragments for the feedback screens: category, context and target pick lists, guest and signed-in
 * submission forms, and a confirmation screen. Each pick-list screen gives its rows a
 * pressed-state background in the theme's background color and sends initial accessibility focus
 * to the title view. The submission forms register a callback with AddFocusCommand that receives
 * an int result. That result either picks a text field to focus, showing the keyboard unless touch
 * exploration is on, or else focuses the button container. The confirmation screen logs an event
 * and opens the app's store page.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using AppCore.ViewModels.Feedback;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.Feedback
{
    public class FeedbackCategoryView : FragmentBase
    {
        protected override int LayoutId => Resource.Layout.Feedback_Category;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Resolved once from the current theme and shared by all four rows.
            Color color = Activity.GetThemeColor(Resource.Attribute.olo_color_background);

            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.ComplimentItem), color);
            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.IssueItem), color);
            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.QuestionItem), color);
            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.SuggestionItem), color);

            Title = GetLanguage("Feedback_Title");
        }

        public override void SetInitialAdaFocus()
        {
            // View is null-checked, so nothing happens when the fragment has no view; focus is set
            // after the native delay.
            var view = View?.FindViewById(Resource.Id.FeedbackTitle);

            view?.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
        }
    }

    public class FeedbackContextView : FragmentBase
    {
        protected override int LayoutId => Resource.Layout.Feedback_Context;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Same pressed-state setup as the category screen, for the two context rows.
            Color color = Activity.GetThemeColor(Resource.Attribute.olo_color_background);

            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.GeneralItem), color);
            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.SpecificItem), color);
            
            Title = GetLanguage("Feedback_Title");
        }

        public override void SetInitialAdaFocus()
        {
            var view = View?.FindViewById(Resource.Id.FeedbackTitle);

            view?.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
        }
    }

    /// <summary>
    /// Shared base of both submission forms; it sets only the title, and each subclass supplies its
    /// own layout.
    /// </summary>
    public abstract class FeedbackSubmissionViewBase : FragmentBase
    {
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Title = GetLanguage("Feedback_Title");
        }

        private FeedbackSubmissionBase ViewModel => (FeedbackSubmissionBase) base.ViewModel;
    }

    public class FeedbackSubmittedView : FragmentBase
    {
        protected override int LayoutId => Resource.Layout.Feedback_Submitted;

        protected override int BottomImageResourceId => Resource.Drawable.feedback_submitted_bottom;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The button is looked up again in OnDestroyView instead of being kept in a field.
            view.FindViewById(Resource.Id.ButtonReview).Click += OnReviewButtonClicked;

            Title = GetLanguage("FeedbackSubmitted_Title");
        }

        public override void OnDestroyView()
        {
            // Unhooked before base.OnDestroyView runs, while View is still available for the
            // lookup.
            View.FindViewById(Resource.Id.ButtonReview).Click -= OnReviewButtonClicked;
            base.OnDestroyView();
        }

        private FeedbackSubmittedViewModel ViewModel => (FeedbackSubmittedViewModel) base.ViewModel;

        private void OnReviewButtonClicked(object sender, System.EventArgs e)
        {
            // The event is logged before the store page is opened, so it is recorded even if the
            // user leaves the app.
            ViewModel.LogEvent(
                "AppReview",
                "StartedFromFeedback",
                "",
                null);

            LoadPlayStoreAppPage();
        }

        /// <summary>
        /// Tries the market scheme first; when no activity handles it, the
        /// ActivityNotFoundException branch opens the web store page.
        /// </summary>
        private void LoadPlayStoreAppPage()
        {
            var package = Activity.PackageName;

            try
            {
                var intent = new Android.Content.Intent(Android.Content.Intent.ActionView)
                    .SetData(Android.Net.Uri.Parse(
                        $"market://details?id={package}"));
                StartActivity(intent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                var intent = new Android.Content.Intent(Android.Content.Intent.ActionView)
                    .SetData(Android.Net.Uri.Parse(
                        $"http://play.google.com/store/apps/details?id={package}"));
                StartActivity(intent);
            }
        }
    }

    public class FeedbackTargetView : FragmentBase
    {
        protected override int LayoutId => Resource.Layout.Feedback_Target;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Color color = Activity.GetThemeColor(Resource.Attribute.olo_color_background);

            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.AppItem), color);
            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.FoodItem), color);
            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.ServiceItem), color);
            StyleExtensions.AddPressedBackgroundState(view.FindViewById(Resource.Id.OtherItem), color);
            
            Title = GetLanguage("Feedback_Title");
        }

        public override void SetInitialAdaFocus()
        {
            var view = View?.FindViewById(Resource.Id.FeedbackTitle);

            view?.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
        }
    }

    public class GuestFeedbackSubmissionView : FeedbackSubmissionViewBase
    {
        /// <summary>
        /// Cast with as, so a different view model type yields null and the next member access on
        /// ViewModel throws.
        /// </summary>
        private AppCore.ViewModels.Feedback.GuestFeedbackSubmissionViewModel ViewModel =>
            base.ViewModel as AppCore.ViewModels.Feedback.GuestFeedbackSubmissionViewModel;

        protected override int LayoutId => Resource.Layout.Feedback_Submission_Guest;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The int passed to SubmitFeedbackActionFinished is compared with
            // GuestFeedbackFocusOptions values.
            AddFocusCommand(SubmitFeedbackActionFinished, ViewModel.SubmitFeedbackCommand);
        }

        private void SubmitFeedbackActionFinished(int commandResult)
        {
            // Every branch looks views up in View, so the method returns when the fragment has
            // none.
            if (View == null) return;

            Android.Widget.EditText editText = null;
            // An email, feedback or full-name result selects that field; any other value focuses
            // the button container.
            switch (commandResult)
            {
                case (int)GuestFeedbackFocusOptions.EmailFocus:
                    editText = View.FindViewById<Android.Widget.EditText>(Resource.Id.Email);
                    break;
                case (int)GuestFeedbackFocusOptions.FeedbackFocus:
                    editText = View.FindViewById<Android.Widget.EditText>(Resource.Id.Feedback);
                    break;
                case (int)GuestFeedbackFocusOptions.FullnameFocus:
                    editText = View.FindViewById<Android.Widget.EditText>(Resource.Id.FullName);
                    break;
                default:
                    {
                        var view = View.FindViewById(Resource.Id.ButtonContainer);
                        view?.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
                    }
                    break;
            }

            if (editText != null)
            {
                editText.RequestFocus();

                // With touch exploration on, the field still gets focus but the soft keyboard is
                // not shown.
                if (!ViewModel.AccessibilityManager.IsTouchExploreEnabled)
                {
                    editText?.ShowSoftInput();
                }
            }            
        }
    }

    public class UserFeedbackSubmissionView : FeedbackSubmissionViewBase
    {
        private AppCore.ViewModels.Feedback.UserFeedbackSubmissionViewModel ViewModel =>
            base.ViewModel as AppCore.ViewModels.Feedback.UserFeedbackSubmissionViewModel;

        protected override int LayoutId => Resource.Layout.Feedback_Submission_User;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The int passed to SubmitFeedbackActionFinished is compared with
            // UserFeedbackFocusOptions values.
            AddFocusCommand(SubmitFeedbackActionFinished, ViewModel.SubmitFeedbackCommand);
        }

        private void SubmitFeedbackActionFinished(int commandResult)
        {
            if (View == null) return;

            // Only a feedback-focus result targets a text field here; any other value moves
            // accessibility focus to the button container.
            switch (commandResult)
            {
                case (int)UserFeedbackFocusOptions.FeedbackFocus:
                    var editText = View.FindViewById<Android.Widget.EditText>(Resource.Id.Feedback);
                    editText?.RequestFocus();
                    if (!ViewModel.AccessibilityManager.IsTouchExploreEnabled && editText != null)
                    {
                        editText.ShowSoftInput();
                    }
                    break;

                default:
                    {
                        var view = View.FindViewById(Resource.Id.ButtonContainer);
                        view?.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
                    }
                    break;
            }
        }
    }
}
