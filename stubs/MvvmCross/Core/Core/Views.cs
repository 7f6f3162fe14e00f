// Stand-in for MvvmCross 5's MvvmCross.Core.Views: the view dispatcher and view presenter contracts, with portable bases.
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.Views
{
    public interface IMvxViewDispatcher : IMvxMainThreadDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);

        bool ChangePresentation(MvxPresentationHint hint);
    }

    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);

        void ChangePresentation(MvxPresentationHint hint);
    }

    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        public abstract void Show(MvxViewModelRequest request);

        public abstract void Close(IMvxViewModel toClose);

        /// <summary>
        /// This stub acts only on a close hint and silently ignores any other hint, whereas
        /// MvvmCross 5's presenter first offers a hint to handlers added with
        /// AddPresentationHintHandler.
        /// </summary>
        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint closeHint)
            {
                Close(closeHint.ViewModelToClose);
            }
        }
    }

    // Hands requests to the presenter on the main thread.
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        private readonly IMvxMainThreadDispatcher _mainThread;

        public MvxViewDispatcher(IMvxMainThreadDispatcher mainThreadDispatcher, IMvxViewPresenter presenter)
        {
            _mainThread = mainThreadDispatcher;
            Presenter = presenter;
        }

        public IMvxViewPresenter Presenter { get; set; }

        public bool RequestMainThreadAction(Action action, bool maskExceptions = true) => _mainThread.RequestMainThreadAction(action, maskExceptions);

        public virtual bool ShowViewModel(MvxViewModelRequest request) => RequestMainThreadAction(() => Presenter.Show(request));

        public virtual bool ChangePresentation(MvxPresentationHint hint) => RequestMainThreadAction(() => Presenter.ChangePresentation(hint));
    }
}
