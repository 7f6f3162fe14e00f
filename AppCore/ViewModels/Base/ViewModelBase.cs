/*
 * Gives every view model lazily resolved services, a loading lifecycle, command factories and
 * navigation helpers. Start runs LoadAsync once without waiting for it. It sets IsLoading around
 * the load, records LoadingSuccessful and raises LoadingComplete; an exception there is shown and
 * counts as failure. Commands from CreateCommand run their work through RunSafeAsync, which counts
 * busy work for the loading indicator and turns exceptions into a message and CommandFailed. Every
 * command reports its int result to the accessibility focus setter. Subscriptions are kept as
 * tokens and disposed with the view model. Services come from TryResolve, which gives null instead
 * of throwing, so callers guard with ?.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using AppCore.Configuration;
using AppCore.Constants;
using AppCore.Logging;
using AppCore.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Plugins.Location;
using MvvmCross.Plugins.Messenger;
using OloApiClient;

namespace AppCore.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: services, loading state, commands that report a result to the focus setter, and
    /// navigation helpers over the presenter's presentation values.
    /// </summary>
    public abstract class ViewModelBase : MvxViewModel, IDisposable
    {
        /// <summary>
        /// Command result codes. Values other than these two, such as a failing field's index, go
        /// to the focus setter unchanged.
        /// </summary>
        public const int CommandSucceeded = 0;
        public const int CommandFailed = -1;
        /// <summary>
        /// Tokens of every Subscribe call, held so the strong subscriptions can be released in
        /// Dispose.
        /// </summary>
        private readonly List<MvxSubscriptionToken> _subscriptions = new List<MvxSubscriptionToken>();
        private bool _isLoading;
        /// <summary>
        /// Starts true. Only RunInitialLoad's result changes it.
        /// </summary>
        private bool _loadingSuccessful = true;
        /// <summary>
        /// Number of RunSafeAsync calls in flight. Overlapping commands keep IsBusy true until the
        /// last one ends.
        /// </summary>
        private int _busyCount;
        /// <summary>
        /// Until a view calls BindLoadingIndicator, busy changes are counted but no indicator is
        /// shown.
        /// </summary>
        private bool _loadingIndicatorBound;
        /// <summary>
        /// Last state sent to the display, so show or hide is only requested when the busy state
        /// actually flips.
        /// </summary>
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

        protected ViewModelBase() => ClearModalStackCommand = new MvxCommand(ClearModalStack);

        public event EventHandler<SafeOperationCompletedEventArgs> SafeOperationCompleted;
        public event EventHandler LoadingComplete;
        public bool IsLoading
        {
            get { return _isLoading; }
            protected set { SetProperty(ref _isLoading, value); }
        }
        public bool LoadingSuccessful
        {
            get { return _loadingSuccessful; }
            protected set { SetProperty(ref _loadingSuccessful, value); }
        }
        public bool IsBusy => _busyCount > 0;
        /// <summary>
        /// Each service is resolved on first use and cached. A null result is not cached, so a
        /// later read tries to resolve again.
        /// </summary>
        public IMvxMessenger Messenger => _messenger ?? (_messenger = TryResolve<IMvxMessenger>());
        public ILogger Logger => _logger ?? (_logger = TryResolve<ILogger>());
        /// <summary>
        /// The engine is obtained through the IAnalyticsDispatcher registration.
        /// </summary>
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
            // RunInitialLoad is async void, so Start returns before loading ends. Views wait for
            // LoadingComplete or IsLoading instead.
            RunInitialLoad();
        }

        /// <summary>
        /// The default load succeeds at once. Overrides return false to mark the screen as failed
        /// to load.
        /// </summary>
        protected virtual Task<bool> LoadAsync() => Task.FromResult(true);

        public virtual void OnResume()
        {
        }

        public void BindLoadingIndicator()
        {
            // The current busy state is pushed at once, so work that started before the view bound
            // still shows the indicator.
            _loadingIndicatorBound = true;
            UpdateLoadingIndicator();
        }

        public void LogEvent(string category, string action, string label, decimal? value = null)
        {
            AnalyticsEngine?.LogEvent(category, action, label, value);
        }

        public void Dispose()
        {
            // A second Dispose does nothing, so tokens are never disposed twice.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup exists, so there is nothing to do when not disposing.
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

        /// <summary>
        /// Falls back to the key itself when there is no language binder or it gives null.
        /// </summary>
        protected string GetText(string key) => Language?.GetText(key) ?? key;

        /// <summary>
        /// Without a translation, the key itself is used as the format string for the arguments.
        /// </summary>
        protected string GetText(string key, params object[] args) => Language?.GetText(key, args) ?? string.Format(key, args);

        /// <summary>
        /// The billing and account countries offered.
        /// </summary>
        protected static readonly string[] Countries = { "United States", "Canada", "United Kingdom", "Australia", "Mexico" };

        /// <summary>
        /// Asks for one of <paramref name="choices"/>; the chosen index, or null when cancelled.
        /// </summary>
        protected async Task<int?> ChooseAsync(string title, IList<string> choices, int selectedIndex)
        {
            var dialogs = TryResolve<IDialogInputService>();
            // Without a dialog service the choice counts as cancelled. Any index outside 0 to
            // Count minus 1, such as a negative one, also gives null.
            var index = dialogs == null ? null : await dialogs.GetChoiceListAsync(new ChoiceListDialogParameters { Title = title, Choices = choices, SelectedIndex = selectedIndex, NeutralButton = GetText("Button_Cancel") });
            return index.HasValue && index.Value >= 0 && index.Value < choices.Count ? index : null;
        }

        protected void RaisePropertiesChanged(params string[] names)
        {
            foreach (var name in names)
            {
                RaisePropertyChanged(name);
            }
        }

        protected static bool IsEmail(string text) => !string.IsNullOrWhiteSpace(text) && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        protected void Subscribe<TMessage>(Action<TMessage> handler) where TMessage : MvxMessage
        {
            var messenger = Messenger;
            if (messenger != null)
            {
                // Handlers run on the main thread. The strong reference keeps the handler alive
                // until its token is disposed.
                _subscriptions.Add(messenger.SubscribeOnMainThread(handler, MvxReference.Strong));
            }
        }

        protected void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Messenger?.Publish(message);
        }

        protected IMvxCommand CreateCommand(Func<Task<int>> execute)
        {
            // The variable is declared first so the lambda can hand the command itself to
            // CommandFinished once the work's result is known.
            MvxAsyncCommand command = null;
            command = new MvxAsyncCommand(async () => CommandFinished(command, await RunSafeAsync(execute)));
            return command;
        }

        /// <summary>
        /// Work that only returns a Task counts as success unless it throws, in which case
        /// RunSafeAsync yields CommandFailed.
        /// </summary>
        protected IMvxCommand CreateCommand(Func<Task> execute) => CreateCommand(async () => { await execute(); return CommandSucceeded; });

        protected IMvxCommand CreateCommand<T>(Func<T, Task<int>> execute)
        {
            MvxAsyncCommand<T> command = null;
            command = new MvxAsyncCommand<T>(async parameter => CommandFinished(command, await RunSafeAsync(() => execute(parameter))));
            return command;
        }

        protected IMvxCommand CreateCommand<T>(Func<T, Task> execute) => CreateCommand<T>(async parameter => { await execute(parameter); return CommandSucceeded; });

        protected IMvxCommand CreateSyncCommand(Action execute)
        {
            MvxCommand command = null;
            // Sync commands skip RunSafeAsync: they do not touch the busy count, their exceptions
            // are not caught here, and they always report success.
            command = new MvxCommand(() => { execute(); CommandFinished(command, CommandSucceeded); });
            return command;
        }

        protected IMvxCommand CreateSyncCommand<T>(Action<T> execute)
        {
            MvxCommand<T> command = null;
            command = new MvxCommand<T>(parameter => { execute(parameter); CommandFinished(command, CommandSucceeded); });
            return command;
        }

        /// <summary>
        /// A dialog dismissed from a command still reports success, so the focus setter hears that
        /// the command ended.
        /// </summary>
        public void DialogCanceledFromCommand(ICommand command) => CommandFinished(command, CommandSucceeded);

        /// <summary>
        /// Inside a command from CreateCommand the busy count rises twice here (0 to 1 to 2) and
        /// falls back to 0, so IsBusy stays true throughout.
        /// </summary>
        protected async Task<int> RunSafeOperationAsync(string flagPropertyName, Action<bool> setFlag, Func<Task<int>> operation)
        {
            setFlag(true);
            // Starts as failure so the event reports unsuccessful if the await ends by an
            // exception.
            var result = CommandFailed;
            try
            {
                result = await RunSafeAsync(operation);
            }
            finally
            {
                setFlag(false);
                // The flag is cleared before the event, so handlers see the operation as finished.
                // Any result other than CommandFailed counts as successful.
                SafeOperationCompleted?.Invoke(this, new SafeOperationCompletedEventArgs(flagPropertyName, result != CommandFailed));
            }

            return result;
        }

        protected void CommandFinished(ICommand command, int result)
        {
            try
            {
                // Focus errors are only logged, so they never change the command's outcome.
                AccessibilityManager?.FocusSetter?.CommandFinished(command, result);
            }
            catch (Exception ex)
            {
                Logger?.Error(ex);
            }
        }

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

        protected void HandleError(Exception ex)
        {
            // API errors show their own message and are not logged. Any other exception is logged
            // and shown as the general error text.
            if (ex is OloApiException apiException)
            {
                ShowMessage(apiException.Message);
                return;
            }

            Logger?.Error(ex);
            ShowMessage(GetText("Error_General"));
        }

        /// <summary>
        /// Shows the text of <paramref name="key"/> and gives <paramref name="result"/> (a failing field's focus code).
        /// </summary>
        protected int Fail(string key, int result)
        {
            ShowMessage(GetText(key));
            return result;
        }

        protected void ShowMessage(string message, Action afterClose = null)
        {
            // Without an alert service afterClose runs at once, so the flow after the message
            // still continues.
            var alert = TryResolve<IAlertDialogService>();
            if (alert == null)
            {
                afterClose?.Invoke();
                return;
            }

            // The call is not awaited, so ShowMessage returns while the alert is still up;
            // afterClose is handed to the service's callback.
            alert.ShowAsync(message, _ => afterClose?.Invoke(), false);
        }

        private void SetBusy(bool busy)
        {
            // Clamped at zero, so an unmatched false cannot make the count negative and hide a
            // later busy period.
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
            // The new state is recorded before the display is resolved. Without a display, the
            // same state is not requested again until the busy state flips back.
            var display = TryResolve<ILoadingIndicatorDisplay>();
            if (display == null)
            {
                return;
            }

            // Show and hide are sent to the main thread because SetBusy can run on whatever thread
            // the awaited work resumed on.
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

        /// <summary>
        /// Navigation flags are passed as presentation bundles, and the presenter decides how to
        /// clear or rewind the stack.
        /// </summary>
        protected bool ShowViewModelClearingStack<TViewModel>(object parameters = null) where TViewModel : IMvxViewModel
            => ShowViewModel<TViewModel>(parameters, Presentation(PresentationKeys.ClearStack));

        protected bool NavigateBackTo<TViewModel>() where TViewModel : IMvxViewModel => NavigateBackTo(typeof(TViewModel));

        protected bool NavigateBackTo(Type viewModelType) => ShowViewModel(viewModelType, null, Presentation(PresentationKeys.NavigateBackClearStack));

        /// <summary>
        /// Takes the first concrete ViewModelBase subclass in this assembly with that simple name,
        /// or null when none matches. The namespace is not compared.
        /// </summary>
        protected static Type ViewModelTypeNamed(string name) => typeof(ViewModelBase).Assembly.GetTypes()
            .FirstOrDefault(t => t.Name == name && typeof(ViewModelBase).IsAssignableFrom(t) && !t.IsAbstract);

        protected void CloseSelf() => RunOnMainThread(() => Close(this));

        protected void ShowHome() => ShowViewModel<HomeViewModel>();

        /// <summary>
        /// Shows this same view model type again with the clear-modal flag.
        /// </summary>
        private void ClearModalStack() => ShowViewModel(GetType(), null, Presentation(PresentationKeys.ClearModalStack));

        /// <summary>
        /// A one-entry bundle that maps the key to the text true.
        /// </summary>
        protected static MvxBundle Presentation(string key) => new MvxBundle(new Dictionary<string, string> { { key, "true" } });

        protected void RunOnMainThread(Action action) => MvxMainThreadDispatcher.Current.RequestMainThreadAction(action);

        // The watcher starts once the location is granted; ask false only reads the permission (a resume
        // starts the watcher only if it was granted meanwhile).
        protected async Task StartLocationWatcherAsync(IMvxLocationWatcher watcher, bool ask)
        {
            try
            {
                // Without a permission service the watcher is not started. Watcher errors are
                // ignored and exceptions are logged, so the caller never sees a failure.
                var permission = TryResolve<ILocationPermission>();
                if (permission != null && await permission.IsGrantedAsync(ask) && !watcher.Started)
                {
                    watcher.Start(new MvxLocationOptions(), OnLocation, error => { });
                }
            }
            catch (Exception ex)
            {
                Logger?.Error(ex);
            }
        }

        private void OnLocation(MvxGeoLocation location)
        {
            // Readings without coordinates, or arriving when no state manager is resolved, are
            // dropped.
            if (location?.Coordinates != null && StateManager != null)
            {
                StateManager.LastKnownLocation = location.Coordinates;
            }
        }

        protected static T TryResolve<T>() where T : class
        {
            try
            {
                // Resolution errors give null just as a missing registration does.
                return Mvx.TryResolve<T>(out var service) ? service : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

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

        /// <summary>
        /// async void, so every exception must be caught here. LoadingSuccessful is set before
        /// IsLoading turns false, so a view reacting to the end of loading already sees the result.
        /// </summary>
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
