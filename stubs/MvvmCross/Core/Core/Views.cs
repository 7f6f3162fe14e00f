// Stand-in for MvvmCross 5's MvvmCross.Core.Views: the view dispatcher and view presenter contracts, with portable bases.
using System;
using System.Collections.Generic;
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

        void Close(IMvxViewModel toClose);
    }

    /// <summary>
    /// Presenter base: ChangePresentation runs the handlers added for the hint's type, and turns a
    /// MvxClosePresentationHint into Close.
    /// </summary>
    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, bool>> _hintHandlers = new Dictionary<Type, Func<MvxPresentationHint, bool>>();

        public abstract void Show(MvxViewModelRequest request);

        public abstract void Close(IMvxViewModel toClose);

        public void AddPresentationHintHandler<THint>(Func<THint, bool> action) where THint : MvxPresentationHint
        {
            _hintHandlers[typeof(THint)] = hint => action((THint)hint);
        }

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            if (HandlePresentationChange(hint))
            {
                return;
            }

            if (hint is MvxClosePresentationHint closeHint)
            {
                Close(closeHint.ViewModelToClose);
            }
        }

        protected bool HandlePresentationChange(MvxPresentationHint hint)
        {
            for (var type = hint.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (_hintHandlers.TryGetValue(type, out var handler) && handler(hint))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Dispatcher that hands requests to a presenter on the main thread of the given dispatcher.
    /// </summary>
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        private readonly IMvxMainThreadDispatcher _mainThread;

        public MvxViewDispatcher(IMvxMainThreadDispatcher mainThreadDispatcher, IMvxViewPresenter presenter)
        {
            _mainThread = mainThreadDispatcher ?? new MvxInlineMainThreadDispatcher();
            Presenter = presenter;
        }

        public IMvxViewPresenter Presenter { get; set; }

        public bool RequestMainThreadAction(Action action, bool maskExceptions = true) => _mainThread.RequestMainThreadAction(action, maskExceptions);

        public virtual bool ShowViewModel(MvxViewModelRequest request)
            => RequestMainThreadAction(() => Presenter.Show(request));

        public virtual bool ChangePresentation(MvxPresentationHint hint)
            => RequestMainThreadAction(() => Presenter.ChangePresentation(hint));
    }
}
