/*
 * First step of the feedback flow: each command picks one of four fixed target strings and opens
 * the category step with it.
 */
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Feedback
{
    /// <summary>
    /// Feedback, first step: what it is about (the app, the food, the service, something else).
    /// </summary>
    public class FeedbackTargetViewModel : ViewModelBase
    {
        public FeedbackTargetViewModel()
        {
            AppCommand = CreateSyncCommand(() => Select("App"));
            FoodCommand = CreateSyncCommand(() => Select("Food"));
            ServiceCommand = CreateSyncCommand(() => Select("Service"));
            OtherCommand = CreateSyncCommand(() => Select("Other"));
        }

        public IMvxCommand AppCommand { get; }
        public IMvxCommand FoodCommand { get; }
        public IMvxCommand ServiceCommand { get; }
        public IMvxCommand OtherCommand { get; }

        private void Select(string target)
        {
            // The property name target matches the parameter of FeedbackCategoryViewModel.Init.
            ShowViewModel<FeedbackCategoryViewModel>(new { target });
        }
    }
}
