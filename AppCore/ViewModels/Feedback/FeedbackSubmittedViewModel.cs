using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Thanks for the feedback; the view offers the store page for a review.
    /// </summary>
    public class FeedbackSubmittedViewModel : ViewModelBase
    {
        public FeedbackSubmittedViewModel() => DoneCommand = CreateSyncCommand(ShowHome);

        public IMvxCommand DoneCommand { get; }
    }
}
