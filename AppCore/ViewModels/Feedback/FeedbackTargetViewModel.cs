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
            SelectTargetCommand = CreateSyncCommand<string>(Select);
            SelectAppCommand = CreateSyncCommand(() => Select("App"));
            SelectFoodCommand = CreateSyncCommand(() => Select("Food"));
            SelectServiceCommand = CreateSyncCommand(() => Select("Service"));
            SelectOtherCommand = CreateSyncCommand(() => Select("Other"));
            AppCommand = SelectAppCommand;
            FoodCommand = SelectFoodCommand;
            ServiceCommand = SelectServiceCommand;
            OtherCommand = SelectOtherCommand;
        }

        public IMvxCommand SelectTargetCommand { get; }

        public IMvxCommand SelectAppCommand { get; }

        public IMvxCommand SelectFoodCommand { get; }

        public IMvxCommand SelectServiceCommand { get; }

        public IMvxCommand SelectOtherCommand { get; }

        public IMvxCommand AppCommand { get; }

        public IMvxCommand FoodCommand { get; }

        public IMvxCommand ServiceCommand { get; }

        public IMvxCommand OtherCommand { get; }

        private void Select(string target)
        {
            ShowViewModel<FeedbackCategoryViewModel>(new { target });
        }
    }
}
