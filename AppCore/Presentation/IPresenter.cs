using MvvmCross.Core.ViewModels;

namespace AppCore.Presentation
{
    /// <summary>
    /// The platform's navigation: shows the screen of a view-model request and goes back.
    /// </summary>
    public interface IPresenter
    {
        void Show(MvxViewModelRequest request);

        /// <summary>
        /// Goes back one screen (modal first, then the main history); false when there is nothing
        /// to go back to.
        /// </summary>
        bool NavigateBack(bool checkBackButtonHandler = true);
    }
}
