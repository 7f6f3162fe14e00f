using MvvmCross.Core.ViewModels;

namespace AppCore.Presentation
{
    /// <summary>
    /// The platform's navigation: shows the screen of a view-model request and goes back.
    /// </summary>
    public interface IPresenter
    {
        void Show(MvxViewModelRequest request);
    }
}
