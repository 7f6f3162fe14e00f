/*
 * Start screen state. The home menu comes from configuration and is filtered by whether a
 * signed-out user has a guest order. State-change messages rebuild the menu or refresh bindings
 * for the user and the basket. The basket command opens the basket only when one exists. Two
 * commands start and stop the location watcher, and the first start reports completion once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Configuration;
using AppCore.Messaging.Messages;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Location;
using OloApiClient.Entities;

namespace AppCore.ViewModels
{
    /// <summary>
    /// The app start: the home menu, the basket shortcut and the location service.
    /// </summary>
    public class HomeViewModel : MenuViewModelBase
    {
        private IList<IMenuItem> _menuItems;
        /// <summary>
        /// Makes StartLocationServiceCommand report its finish through CommandFinished only on the
        /// first call, not on later starts or resumes.
        /// </summary>
        private bool _startReported;

        public HomeViewModel()
        {
            MenuItemSelectedCommand = CreateSyncCommand<IMenuItem>(OpenMenuItem);
            ViewCurrentBasketCommand = CreateSyncCommand(ViewCurrentBasket);
            // Takes an untyped parameter; only a boxed true counts as resuming.
            StartLocationServiceCommand = new MvxCommand<object>(StartLocationService);
            StopLocationServiceCommand = CreateSyncCommand(StopLocationService);
            Subscribe<StateChangedMessage>(OnStateChanged);
            // Built in the constructor so MenuItems is filled before any state message arrives.
            BuildMenu();
        }

        public IList<IMenuItem> MenuItems
        {
            get { return _menuItems; }
            private set { SetProperty(ref _menuItems, value); }
        }
        public Basket CurrentBasket => StateManager?.CurrentBasket;
        public bool LocationTracksInBackground => false;
        public IMvxCommand MenuItemSelectedCommand { get; }
        public IMvxCommand ViewCurrentBasketCommand { get; }
        public IMvxCommand StartLocationServiceCommand { get; }
        public IMvxCommand StopLocationServiceCommand { get; }

        private void BuildMenu()
        {
            var items = Configuration?.HomeMenuItems ?? new List<IMenuItem>();
            // A guest order counts only for a signed-out user with a non-empty stored guest order
            // id.
            var hasGuestOrder = !IsUserLoggedIn && !string.IsNullOrEmpty(StateManager?.LastGuestOrderId);
            MenuItems = items.Where(item =>
            {
                // With a guest order the guest-order item replaces recent orders, and without one
                // the reverse holds; every other item always stays.
                switch (item)
                {
                    case ViewMostRecentGuestOrderMenuItem _:
                        return hasGuestOrder;
                    case RecentOrdersMenuItem _:
                        return !hasGuestOrder;
                    default:
                        return true;
                }
            }).ToList();
        }

        private void OnStateChanged(StateChangedMessage message)
        {
            switch (message.PropertyName)
            {
                // A user change can flip hasGuestOrder, so the menu is rebuilt as well as the
                // binding refreshed.
                case nameof(Services.IStateManager.CurrentUser):
                    RaisePropertyChanged(nameof(CurrentUser));
                    BuildMenu();
                    break;
                case nameof(Services.IStateManager.LastGuestOrderId):
                    BuildMenu();
                    break;
                // Basket changes affect only the shortcut binding, not the menu; other property
                // names are ignored.
                case nameof(Services.IStateManager.CurrentBasket):
                    RaisePropertyChanged(nameof(CurrentBasket));
                    break;
            }
        }

        private void ViewCurrentBasket()
        {
            if (CurrentBasket != null)
            {
                ShowViewModel<BasketViewModel>();
            }
        }

        private void StartLocationService(object resuming)
        {
            var watcher = TryResolve<IMvxLocationWatcher>();
            if (watcher != null && !watcher.Started)
            {
                // Started without awaiting. The second argument is true unless the parameter is a
                // boxed true, so a null or false parameter gives true.
                _ = StartLocationWatcherAsync(watcher, !(resuming is true));
            }

            if (!_startReported)
            {
                _startReported = true;
                CommandFinished(StartLocationServiceCommand, CommandSucceeded);
            }
        }

        private void StopLocationService()
        {
            var watcher = TryResolve<IMvxLocationWatcher>();
            // Stopping is skipped when no watcher resolves or it is not running, so repeated calls
            // are harmless.
            if (watcher != null && watcher.Started)
            {
                watcher.Stop();
            }
        }
    }
}
