// Stand-in for MvvmCross 5's commands (MvvmCross.Core.ViewModels): MvxCommand, MvxCommand<T>, MvxAsyncCommand and MvxAsyncCommand<T>.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();

        void Execute();

        bool CanExecute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);

        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);

        void Cancel();

        bool IsRunning { get; }
    }

    public interface IMvxAsyncCommand<T> : IMvxAsyncCommand, IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    /// <summary>
    /// Command base: CanExecuteChanged is raised on the main thread.
    /// </summary>
    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            MvxMainThreadDispatcher.Current.RequestMainThreadAction(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        internal static T CastParameter<T>(object parameter)
        {
            if (parameter is T typed)
            {
                return typed;
            }

            if (parameter == null)
            {
                return default;
            }

            try
            {
                return (T)Convert.ChangeType(parameter, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(CastParameter<T>(parameter));

        public bool CanExecute() => CanExecute(null);

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(CastParameter<T>(parameter));
            }
        }

        public void Execute() => Execute(null);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }
    }

    /// <summary>
    /// Runs a Task-returning action; while it runs, CanExecute is false unless concurrent executions are allowed.
    /// Exceptions of a fire-and-forget Execute are traced, not rethrown.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly object _lock = new object();
        private readonly bool _allowConcurrentExecutions;
        private CancellationTokenSource _cts;
        private int _concurrentExecutions;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => _concurrentExecutions > 0;

        protected CancellationToken CancelToken => _cts?.Token ?? CancellationToken.None;

        public void Cancel()
        {
            lock (_lock)
            {
                _cts?.Cancel();
            }
        }

        public bool CanExecute(object parameter)
        {
            if (!_allowConcurrentExecutions && IsRunning)
            {
                return false;
            }

            return CanExecuteImpl(parameter);
        }

        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            ExecuteAsync(parameter, true).ContinueWith(t => { }, TaskScheduler.Default);
        }

        public void Execute() => Execute(null);

        public Task ExecuteAsync(object parameter = null) => ExecuteAsync(parameter, false);

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteAsyncImpl(object parameter);

        private async Task ExecuteAsync(object parameter, bool hideExceptions)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            lock (_lock)
            {
                if (_concurrentExecutions == 0)
                {
                    _cts = new CancellationTokenSource();
                }

                _concurrentExecutions++;
            }

            if (!_allowConcurrentExecutions)
            {
                RaiseCanExecuteChanged();
            }

            try
            {
                await ExecuteAsyncImpl(parameter);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex) when (hideExceptions)
            {
                Mvx.Error("Async command failed: {0}", ex);
            }
            finally
            {
                lock (_lock)
                {
                    _concurrentExecutions--;
                    if (_concurrentExecutions == 0)
                    {
                        _cts?.Dispose();
                        _cts = null;
                    }
                }

                if (!_allowConcurrentExecutions)
                {
                    RaiseCanExecuteChanged();
                }
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = _ => execute();
            _canExecute = canExecute;
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute();

        protected override Task ExecuteAsyncImpl(object parameter) => _execute(CancelToken);
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>
    {
        private readonly Func<T, CancellationToken, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = (p, _) => execute(p);
            _canExecute = canExecute;
        }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => CanExecute((object)parameter);

        public void Execute(T parameter) => Execute((object)parameter);

        public Task ExecuteAsync(T parameter) => ExecuteAsync((object)parameter);

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute(CastParameter<T>(parameter));

        protected override Task ExecuteAsyncImpl(object parameter) => _execute(CastParameter<T>(parameter), CancelToken);
    }
}
