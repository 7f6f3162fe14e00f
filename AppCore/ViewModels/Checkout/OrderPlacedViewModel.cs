using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Location;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The confirmation of the order just placed.
    /// </summary>
    public class OrderPlacedViewModel : OrderDisplayViewModelBase
    {
        public OrderPlacedViewModel() => DisplayLocationPermissionPromptCommand = CreateCommand(DisplayLocationPermissionPromptAsync);

        public IMvxCommand DisplayLocationPermissionPromptCommand { get; }

        // The basket is cleared only now: the screens popped on the way here still read it.
        protected override async Task<bool> LoadAsync()
        {
            var loaded = await base.LoadAsync();
            if (loaded && StateManager?.LastOrder?.Id == Order?.Id)
            {
                StateManager.Payments = new System.Collections.Generic.List<OloApiClient.Entities.PaymentMethod>();
                StateManager.CurrentBasket = null;
            }

            return loaded;
        }

        // An order that waits for its check-in follows the location, once the user grants it.
        private async Task DisplayLocationPermissionPromptAsync()
        {
            var watcher = TryResolve<IMvxLocationWatcher>();
            if (IsPendingCheckIn && watcher != null && !watcher.Started)
            {
                await StartLocationWatcherAsync(watcher, true);
            }
        }
    }
}
