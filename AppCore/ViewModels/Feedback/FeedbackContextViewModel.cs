using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Feedback, third step: in general, or about a specific (the last) order; then the form of a
    /// guest or of the signed-in user.
    /// </summary>
    public class FeedbackContextViewModel : ViewModelBase
    {
        private string _target;
        private string _category;

        public FeedbackContextViewModel()
        {
            SelectContextCommand = CreateSyncCommand<string>(Select);
            SelectGeneralCommand = CreateSyncCommand(() => Select("General"));
            SelectSpecificCommand = CreateSyncCommand(() => Select("Specific"));
            GeneralCommand = SelectGeneralCommand;
            SpecificCommand = SelectSpecificCommand;
        }

        /// <summary>
        /// A specific order can be named when there is one to name.
        /// </summary>
        public bool HasRecentOrder => StateManager?.LastOrder != null || !string.IsNullOrEmpty(StateManager?.LastGuestOrderId);

        public IMvxCommand SelectContextCommand { get; }

        public IMvxCommand SelectGeneralCommand { get; }

        public IMvxCommand SelectSpecificCommand { get; }

        public IMvxCommand GeneralCommand { get; }

        public IMvxCommand SpecificCommand { get; }

        public void Init(string target, string category)
        {
            _target = target;
            _category = category;
        }

        private void Select(string context)
        {
            var parameters = new { target = _target, category = _category, context };
            if (IsUserLoggedIn)
            {
                ShowViewModel<UserFeedbackSubmissionViewModel>(parameters);
            }
            else
            {
                ShowViewModel<GuestFeedbackSubmissionViewModel>(parameters);
            }
        }
    }
}
