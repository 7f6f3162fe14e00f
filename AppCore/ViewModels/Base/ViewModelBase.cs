using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using AppCore.Configuration;
using AppCore.Logging;
using AppCore.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Plugins.Messenger;
using OloApiClient;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: services, loading state, commands that report a result to the
    /// focus setter, and navigation helpers over the presenter's presentation values.
    /// </summary>
    public abstract class ViewModelBase : MvxViewModel, IDisposable
    {
        /// <summary>
        /// Result of a command that finished without anything to point at.
        /// </summary>
        public const int CommandSucceeded = 0;

        /// <summary>
        /// Result of a command that failed (its message has been shown).
        /// </summary>
        public const int CommandFailed = -1;

        public const string ClearStackKey = "__CLEAR_STACK__";
        public const string InPlaceKey = "__IN_PLACE__";
        public const string NavigateBackClearStackKey = "_NAVIGATE_BACK_CLEAR_STACK_";
        public const string ClearModalStackKey = "__CLEAR_MODAL_STACK__";
        public const string ClearModalStackAndContinueKey = "_CLEAR_MODAL_STACK_AND_CONTINUE_";
        public const string StartModalStackKey = "__START_MODAL_STACK__";

        private readonly List<MvxSubscriptionToken> _subscriptions = new List<MvxSubscriptionToken>();
        private bool _isLoading;
        private bool _loadingSuccessful = true;
        private int _busyCount;
        private bool _loadingIndicatorBound;
        private bool _indicatorShown;
        private bool _disposed;

        private IMvxMessenger _messenger;
        private ILogger _logger;
        private IAnalyticsEngine _analyticsEngine;
        private IAccessibilityManager _accessibilityManager;
        private IAppConfiguration _configuration;
        private IMvxLanguageBinder _language;
        private IStateManager _stateManager;
        private IOloClient _apiClient;

        protected ViewModelBase()
        {
            ClearModalStackCommand = new MvxCommand(ClearModalStack);
        }

        /// <summary>
        /// Raised when an operation run with <see cref="RunSafeOperationAsync"/> ends; the view
        /// closes or keeps the dialog that started it.
        /// </summary>
        public event EventHandler<SafeOperationCompletedEventArgs> SafeOperationCompleted;

        /// <summary>
        /// Raised once the initial load (see <see cref="LoadAsync"/>) has ended, successfully or not.
        /// </summary>
        public event EventHandler LoadingComplete;

        public bool IsLoading
        {
            get => _isLoading;
            protected set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// False when the initial load failed; the presenter then shows no screen for this view model.
        /// </summary>
        public bool LoadingSuccessful
        {
            get => _loadingSuccessful;
            protected set => SetProperty(ref _loadingSuccessful, value);
        }

        /// <summary>
        /// True while a command talks to the server; the loading indicator shows meanwhile.
        /// </summary>
        public bool IsBusy => _busyCount > 0;

        public IMvxMessenger Messenger => _messenger ?? (_messenger = TryResolve<IMvxMessenger>());

        public ILogger Logger => _logger ?? (_logger = TryResolve<ILogger>());

        public IAnalyticsEngine AnalyticsEngine => _analyticsEngine ?? (_analyticsEngine = TryResolve<IAnalyticsDispatcher>());

        public IAccessibilityManager AccessibilityManager => _accessibilityManager ?? (_accessibilityManager = TryResolve<IAccessibilityManager>());

        public IAppConfiguration Configuration => _configuration ?? (_configuration = TryResolve<IAppConfiguration>());

        public IMvxLanguageBinder Language => _language ?? (_language = TryResolve<IMvxLanguageBinder>());

        public IStateManager StateManager => _stateManager ?? (_stateManager = TryResolve<IStateManager>());

        public IOloClient ApiClient => _apiClient ?? (_apiClient = TryResolve<IOloClient>());

        public OloApiClient.Entities.User CurrentUser => StateManager?.CurrentUser;

        public bool IsUserLoggedIn => StateManager?.IsUserLoggedIn ?? false;

        public IMvxCommand ClearModalStackCommand { get; }

        public override void Start()
        {
            base.Start();
            RunInitialLoad();
        }

        /// <summary>
        /// Loads what the screen shows; the screen appears once this ends with true.
        /// </summary>
        protected virtual Task<bool> LoadAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Called by the screen on every resume.
        /// </summary>
        public virtual void OnResume()
        {
        }

        /// <summary>
        /// Shows the loading indicator whenever a command of this view model is busy.
        /// </summary>
        public void BindLoadingIndicator()
        {
            _loadingIndicatorBound = true;
            UpdateLoadingIndicator();
        }

        public void LogEvent(string category, string action, string label, decimal? value = null)
        {
            AnalyticsEngine?.LogEvent(category, action, label, value);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            foreach (var token in _subscriptions)
            {
                token.Dispose();
            }

            _subscriptions.Clear();
        }

        protected string GetText(string key)
        {
            return Language?.GetText(key) ?? key;
        }

        protected string GetText(string key, params object[] args)
        {
            return Language?.GetText(key, args) ?? string.Format(key, args);
        }

        /// <summary>
        /// Subscribes to a message for the life of this view model; the handler runs on the main thread.
        /// </summary>
        protected void Subscribe<TMessage>(Action<TMessage> handler) where TMessage : MvxMessage
        {
            var messenger = Messenger;
            if (messenger != null)
            {
                _subscriptions.Add(messenger.SubscribeOnMainThread(handler, MvxReference.Strong));
            }
        }

        protected void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Messenger?.Publish(message);
        }

        #region Commands

        /// <summary>
        /// A command that runs <paramref name="execute"/> with the busy indicator, shows a failure's
        /// message, and hands its result to the focus setter.
        /// </summary>
        protected IMvxCommand CreateCommand(Func<Task<int>> execute, Func<bool> canExecute = null)
        {
            MvxAsyncCommand command = null;
            command = new MvxAsyncCommand(async () =>
            {
                var result = await RunSafeAsync(execute);
                CommandFinished(command, result);
            }, canExecute);
            return command;
        }

        protected IMvxCommand CreateCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            return CreateCommand(async () =>
            {
                await execute();
                return CommandSucceeded;
            }, canExecute);
        }

        protected IMvxCommand CreateCommand<T>(Func<T, Task<int>> execute, Func<T, bool> canExecute = null)
        {
            MvxAsyncCommand<T> command = null;
            command = new MvxAsyncCommand<T>(async parameter =>
            {
                var result = await RunSafeAsync(() => execute(parameter));
                CommandFinished(command, result);
            }, canExecute);
            return command;
        }

        protected IMvxCommand CreateCommand<T>(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            return CreateCommand<T>(async parameter =>
            {
                await execute(parameter);
                return CommandSucceeded;
            }, canExecute);
        }

        /// <summary>
        /// A synchronous command that hands its result to the focus setter.
        /// </summary>
        protected IMvxCommand CreateSyncCommand(Func<int> execute, Func<bool> canExecute = null)
        {
            MvxCommand command = null;
            command = new MvxCommand(() =>
            {
                var result = execute();
                CommandFinished(command, result);
            }, canExecute);
            return command;
        }

        protected IMvxCommand CreateSyncCommand(Action execute, Func<bool> canExecute = null)
        {
            return CreateSyncCommand(() =>
            {
                execute();
                return CommandSucceeded;
            }, canExecute);
        }

        protected IMvxCommand CreateSyncCommand<T>(Action<T> execute, Func<T, bool> canExecute = null)
        {
            MvxCommand<T> command = null;
            command = new MvxCommand<T>(parameter =>
            {
                execute(parameter);
                CommandFinished(command, CommandSucceeded);
            }, canExecute);
            return command;
        }

        /// <summary>
        /// A dialog opened for <paramref name="command"/> was cancelled: the focus goes back as if the command had run.
        /// </summary>
        public void DialogCanceledFromCommand(ICommand command)
        {
            CommandFinished(command, CommandSucceeded);
        }

        /// <summary>
        /// Runs an operation flagged by the bool property <paramref name="flagPropertyName"/> (set
        /// through <paramref name="setFlag"/>) and raises <see cref="SafeOperationCompleted"/> after it.
        /// </summary>
        protected async Task<int> RunSafeOperationAsync(string flagPropertyName, Action<bool> setFlag, Func<Task<int>> operation)
        {
            setFlag(true);
            var result = CommandFailed;
            try
            {
                result = await RunSafeAsync(operation);
            }
            finally
            {
                setFlag(false);
                SafeOperationCompleted?.Invoke(this, new SafeOperationCompletedEventArgs(flagPropertyName, result != CommandFailed));
            }

            return result;
        }

        /// <summary>
        /// Tells the focus setter that <paramref name="command"/> ended with <paramref name="result"/>.
        /// </summary>
        protected void CommandFinished(ICommand command, int result)
        {
            try
            {
                AccessibilityManager?.FocusSetter?.CommandFinished(command, result);
            }
            catch (Exception ex)
            {
                Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Runs server work with the busy indicator; a failure shows its message and gives <see cref="CommandFailed"/>.
        /// </summary>
        protected async Task<int> RunSafeAsync(Func<Task<int>> work)
        {
            SetBusy(true);
            try
            {
                return await work();
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return CommandFailed;
            }
            finally
            {
                SetBusy(false);
            }
        }

        /// <summary>
        /// Shows the server's message of a failed call (or a general one) and logs anything else.
        /// </summary>
        protected void HandleError(Exception ex)
        {
            if (ex is OloApiException apiException)
            {
                ShowMessage(apiException.Message);
                return;
            }

            Logger?.Error(ex);
            ShowMessage(GetText("Error_General"));
        }

        /// <summary>
        /// Shows a message with an OK button; does not wait for it.
        /// </summary>
        protected void ShowMessage(string message, Action afterClose = null)
        {
            var alert = TryResolve<IAlertDialogService>();
            if (alert == null)
            {
                afterClose?.Invoke();
                return;
            }

            alert.ShowAsync(message, _ => afterClose?.Invoke(), false);
        }

        private void SetBusy(bool busy)
        {
            _busyCount += busy ? 1 : -1;
            if (_busyCount < 0)
            {
                _busyCount = 0;
            }

            RaisePropertyChanged(nameof(IsBusy));
            UpdateLoadingIndicator();
        }

        private void UpdateLoadingIndicator()
        {
            if (!_loadingIndicatorBound)
            {
                return;
            }

            var show = IsBusy;
            if (show == _indicatorShown)
            {
                return;
            }

            _indicatorShown = show;
            var display = TryResolve<ILoadingIndicatorDisplay>();
            if (display == null)
            {
                return;
            }

            RunOnMainThread(() =>
            {
                if (show)
                {
                    display.ShowIndicator(GetText("Loading"));
                }
                else
                {
                    display.HideIndicator();
                }
            });
        }

        #endregion

        #region Navigation

        protected bool ShowViewModelClearingStack<TViewModel>(object parameters = null) where TViewModel : IMvxViewModel
        {
            return ShowViewModel<TViewModel>(parameters, Presentation(ClearStackKey));
        }

        /// <summary>
        /// Goes back to the screen of <typeparamref name="TViewModel"/> if it is in the history, else replaces the top screen.
        /// </summary>
        protected bool ShowViewModelInPlace<TViewModel>(object parameters = null) where TViewModel : IMvxViewModel
        {
            return ShowViewModel<TViewModel>(parameters, Presentation(InPlaceKey));
        }

        /// <summary>
        /// Goes back to the screen of <typeparamref name="TViewModel"/> in the history.
        /// </summary>
        protected bool NavigateBackTo<TViewModel>() where TViewModel : IMvxViewModel
        {
            return NavigateBackTo(typeof(TViewModel));
        }

        protected bool NavigateBackTo(Type viewModelType)
        {
            return ShowViewModel(viewModelType, null, Presentation(NavigateBackClearStackKey));
        }

        /// <summary>
        /// The view model type of this assembly with that name (e.g. "OrderPlacedViewModel"), or null.
        /// </summary>
        protected static Type ViewModelTypeNamed(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            foreach (var type in typeof(ViewModelBase).Assembly.GetTypes())
            {
                if (type.Name == name && typeof(ViewModelBase).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    return type;
                }
            }

            return null;
        }

        protected bool ShowViewModelInModal<TViewModel>(object parameters = null) where TViewModel : IMvxViewModel
        {
            return ShowViewModel<TViewModel>(parameters, Presentation(StartModalStackKey));
        }

        /// <summary>
        /// Closes this screen.
        /// </summary>
        protected void CloseSelf()
        {
            RunOnMainThread(() => Close(this));
        }

        protected void ShowHome()
        {
            ShowViewModel<HomeViewModel>();
        }

        private void ClearModalStack()
        {
            ShowViewModel(GetType(), null, Presentation(ClearModalStackKey));
        }

        protected static MvxBundle Presentation(string key)
        {
            return new MvxBundle(new Dictionary<string, string> { { key, "true" } });
        }

        #endregion

        protected void RunOnMainThread(Action action)
        {
            var dispatcher = TryResolve<IMvxMainThreadDispatcher>();
            if (dispatcher == null)
            {
                action();
                return;
            }

            dispatcher.RequestMainThreadAction(action);
        }

        protected static T TryResolve<T>() where T : class
        {
            try
            {
                return Mvx.TryResolve<T>(out var service) ? service : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Which flagged operation ended, and whether it succeeded.
        /// </summary>
        public class SafeOperationCompletedEventArgs : EventArgs
        {
            public SafeOperationCompletedEventArgs(string propertyName, bool successful)
            {
                PropertyName = propertyName;
                Successful = successful;
            }

            public string PropertyName { get; }

            public bool Successful { get; }
        }

        private async void RunInitialLoad()
        {
            IsLoading = true;
            var successful = false;
            try
            {
                successful = await LoadAsync();
            }
            catch (Exception ex)
            {
                HandleError(ex);
                successful = false;
            }

            LoadingSuccessful = successful;
            IsLoading = false;
            LoadingComplete?.Invoke(this, EventArgs.Empty);
        }
    }
}
