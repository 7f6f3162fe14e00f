/*
 * Remembers, for each command, the focus callback a view registered last, and when the command
 * reports that it finished, posts that callback to the main thread with the command's result.
 * Commands are held weakly, so a collected command's entry goes away without being removed, and
 * one lock guards every read and swap of the table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MvvmCross.Platform.Core;

namespace AppCore
{
    /// <summary>
    /// Keeps, per command, the focus action a view added last, and runs it when the command finishes.
    /// </summary>
    public class AdaFocusSetter : IAdaFocusSetter
    {
        private readonly object _lock = new object();
        private ConditionalWeakTable<ICommand, Action<int>> _actions = new ConditionalWeakTable<ICommand, Action<int>>();

        public void AddFocusCommand(Action<int> focusAction, params ICommand[] commands)
        {
            if (focusAction == null || commands == null)
            {
                return;
            }

            lock (_lock)
            {
                foreach (var command in commands)
                {
                    if (command != null)
                    {
                        // A second registration for the same command replaces the first, so only
                        // the latest callback runs.
                        _actions.AddOrUpdate(command, focusAction);
                    }
                }
            }
        }

        public void CommandFinished(ICommand command, int result = 0)
        {
            if (command == null)
            {
                return;
            }

            Action<int> action;
            lock (_lock)
            {
                if (!_actions.TryGetValue(command, out action))
                {
                    return;
                }
            }

            // The action is captured under the lock and posted after it is released, so it still
            // runs if Dispose is called before the main thread gets to it.
            MvxMainThreadDispatcher.Current.RequestMainThreadAction(() => action(result));
        }

        public void Dispose()
        {
            lock (_lock)
            {
                // Swapping in a new table drops every registration at once.
                _actions = new ConditionalWeakTable<ICommand, Action<int>>();
            }
        }
    }
}
