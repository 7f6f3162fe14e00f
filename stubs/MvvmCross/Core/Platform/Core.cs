// Stand-in for MvvmCross 5's MvvmCross.Platform.Core: the main-thread dispatcher contract; without a registered one, work runs inline.
using System;

namespace MvvmCross.Platform.Core
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    public abstract class MvxMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        private static readonly IMvxMainThreadDispatcher Inline = new MvxInlineMainThreadDispatcher();

        public static IMvxMainThreadDispatcher Current => Mvx.TryResolve<IMvxMainThreadDispatcher>(out var dispatcher) && dispatcher != null ? dispatcher : Inline;

        public abstract bool RequestMainThreadAction(Action action, bool maskExceptions = true);

        protected static void ExceptionMaskedAction(Action action, bool maskExceptions)
        {
            try
            {
                action();
            }
            catch (Exception ex) when (maskExceptions)
            {
                Mvx.Error("Exception masked on main thread: {0}", ex);
            }
        }

        private class MvxInlineMainThreadDispatcher : MvxMainThreadDispatcher
        {
            public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
            {
                ExceptionMaskedAction(action, maskExceptions);
                return true;
            }
        }
    }
}
