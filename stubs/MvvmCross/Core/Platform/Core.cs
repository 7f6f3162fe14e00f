// Stand-in for MvvmCross 5's MvvmCross.Platform.Core (MvvmCross.Platform): the main-thread dispatcher contract and small shared types.
using System;

namespace MvvmCross.Platform.Core
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    /// <summary>
    /// Base of main-thread dispatchers. <see cref="Current"/> is the registered dispatcher, or one that runs work inline
    /// when none is registered (the Droid half registers the real one).
    /// </summary>
    public abstract class MvxMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        private static readonly IMvxMainThreadDispatcher Inline = new MvxInlineMainThreadDispatcher();

        public static IMvxMainThreadDispatcher Current
            => Mvx.TryResolve<IMvxMainThreadDispatcher>(out var dispatcher) && dispatcher != null ? dispatcher : Inline;

        public abstract bool RequestMainThreadAction(Action action, bool maskExceptions = true);

        protected static void ExceptionMaskedAction(Action action, bool maskExceptions)
        {
            if (!maskExceptions)
            {
                action();
                return;
            }

            try
            {
                action();
            }
            catch (Exception ex)
            {
                Mvx.Error("Exception masked on main thread: {0}", ex);
            }
        }
    }

    /// <summary>
    /// Runs every request at once on the calling thread.
    /// </summary>
    public class MvxInlineMainThreadDispatcher : MvxMainThreadDispatcher
    {
        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            ExceptionMaskedAction(action, maskExceptions);
            return true;
        }
    }

    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
