using System;
using System.Windows.Input;

namespace AppCore
{
    /// <summary>
    /// Runs a view's focus action when one of the given commands has finished; the action receives the command's
    /// result code (0 when the command reports none).
    /// </summary>
    public interface IAdaFocusSetter : IDisposable
    {
        void AddFocusCommand(Action<int> focusAction, params ICommand[] commands);

        void CommandFinished(ICommand command, int result = 0);
    }
}
