// Stand-in for MvvmCross 5's commands (MvvmCross.Core.ViewModels): MvxCommand, MvxCommand<T>, MvxAsyncCommand, MvxAsyncCommand<T>.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    // Runs an action with the command parameter cast to T; CanExecuteChanged is raised on the main thread.
    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;
        private readonly bool _allowConcurrent;
        private int _running;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : this(p =>
            {
                execute(p);
                return null;
            }, canExecute, true)
        {
        }

        protected MvxCommand(Func<T, Task> execute, Func<T, bool> canExecute, bool allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _allowConcurrent = allowConcurrentExecutions;
        }

        /// <summary>
        /// The event holds its handlers with strong references in this stub, whereas MvvmCross 5 by
        /// default keeps CanExecuteChanged subscribers through weak references via its command
        /// helper.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => MvxMainThreadDispatcher.Current.RequestMainThreadAction(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));

        public bool CanExecute(object parameter) => (_allowConcurrent || _running == 0) && (_canExecute == null || _canExecute(Cast(parameter)));

        public void Execute() => Execute(null);

        public void Execute(object parameter) => _ = ExecuteAsync(parameter);

        public Task ExecuteAsync(object parameter = null)
        {
            var task = CanExecute(parameter) ? _execute(Cast(parameter)) : null;
            return task == null ? Task.CompletedTask : Track(task);
        }

        private async Task Track(Task task)
        {
            _running++;
            RaiseCanExecuteChanged();
            try
            {
                await task;
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                // This stub logs and swallows every failure other than cancellation, so awaiting
                // ExecuteAsync never sees it, whereas MvvmCross 5's async command lets such
                // failures reach the awaiter.
                Mvx.Error("Async command failed: {0}", ex);
            }
            finally
            {
                _running--;
                RaiseCanExecuteChanged();
            }
        }

        private static T Cast(object parameter)
        {
            if (parameter is T typed || parameter == null)
            {
                return parameter == null ? default : (T)parameter;
            }

            try
            {
                return (T)Convert.ChangeType(parameter, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }

    public class MvxCommand : MvxCommand<object>
    {
        public MvxCommand(Action execute, Func<bool> canExecute = null)
            : base(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
        }
    }

    public class MvxAsyncCommand<T> : MvxCommand<T>
    {
        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(execute, canExecute, allowConcurrentExecutions)
        {
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommand<object>
    {
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(_ => execute(), canExecute == null ? null : _ => canExecute(), allowConcurrentExecutions)
        {
        }
    }
}
