using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Feedback, third step: in general, or about a specific (the last) order; then the form of a guest or of the signed-in user.
    /// </summary>
    public class FeedbackContextViewModel : ViewModelBase
    {
        private string _target;
        private string _category;

        public FeedbackContextViewModel()
        {
            GeneralCommand = CreateSyncCommand(() => Select("General"));
            SpecificCommand = CreateSyncCommand(() => Select("Specific"));
        }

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
