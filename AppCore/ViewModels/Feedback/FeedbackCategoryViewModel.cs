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
            SelectCategoryCommand = CreateSyncCommand<string>(Select);
            SelectComplimentCommand = CreateSyncCommand(() => Select("Compliment"));
            SelectIssueCommand = CreateSyncCommand(() => Select("Issue"));
            SelectQuestionCommand = CreateSyncCommand(() => Select("Question"));
            SelectSuggestionCommand = CreateSyncCommand(() => Select("Suggestion"));
            ComplimentCommand = SelectComplimentCommand;
            IssueCommand = SelectIssueCommand;
            QuestionCommand = SelectQuestionCommand;
            SuggestionCommand = SelectSuggestionCommand;
        }

        public string Target => _target;

        public IMvxCommand SelectCategoryCommand { get; }

        public IMvxCommand SelectComplimentCommand { get; }

        public IMvxCommand SelectIssueCommand { get; }

        public IMvxCommand SelectQuestionCommand { get; }

        public IMvxCommand SelectSuggestionCommand { get; }

        public IMvxCommand ComplimentCommand { get; }

        public IMvxCommand IssueCommand { get; }

        public IMvxCommand QuestionCommand { get; }

        public IMvxCommand SuggestionCommand { get; }

        public void Init(string target)
        {
            _target = target;
        }

        private void Select(string category)
        {
            ShowViewModel<FeedbackContextViewModel>(new { target = _target, category });
        }
    }
}
