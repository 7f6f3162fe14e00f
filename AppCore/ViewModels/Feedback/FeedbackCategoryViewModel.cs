/*
 * Second step of the feedback flow: it receives the target chosen in the first step through Init,
 * and each of its four commands moves on to the context step with that target and a fixed category
 * string.
 */
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Feedback, second step: its kind (compliment, issue, question, suggestion).
    /// </summary>
    public class FeedbackCategoryViewModel : ViewModelBase
    {
        private string _target;

        public FeedbackCategoryViewModel()
        {
            ComplimentCommand = CreateSyncCommand(() => Select("Compliment"));
            IssueCommand = CreateSyncCommand(() => Select("Issue"));
            QuestionCommand = CreateSyncCommand(() => Select("Question"));
            SuggestionCommand = CreateSyncCommand(() => Select("Suggestion"));
        }

        public string Target => _target;
        public IMvxCommand ComplimentCommand { get; }
        public IMvxCommand IssueCommand { get; }
        public IMvxCommand QuestionCommand { get; }
        public IMvxCommand SuggestionCommand { get; }

        public void Init(string target) => _target = target;

        private void Select(string category)
        {
            // The anonymous object's property names match the parameters of
            // FeedbackContextViewModel.Init, which is how the target and the chosen category reach
            // the next step.
            ShowViewModel<FeedbackContextViewModel>(new { target = _target, category });
        }
    }
}
