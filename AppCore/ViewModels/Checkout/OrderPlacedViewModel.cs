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
        public OrderPlacedViewModel()
        {
            DisplayLocationPermissionPromptCommand = CreateSyncCommand(DisplayLocationPermissionPrompt);
        }

        /// <summary>
        /// For an order that needs a check-in, starts watching the location (which asks for the
        /// permission) so arrival can be told.
        /// </summary>
        public IMvxCommand DisplayLocationPermissionPromptCommand { get; }

        private void DisplayLocationPermissionPrompt()
        {
            if (!IsPendingCheckIn)
            {
                return;
            }

            var watcher = TryResolve<IMvxLocationWatcher>();
            if (watcher != null && !watcher.Started)
            {
                try
                {
                    watcher.Start(new MvxLocationOptions(), location =>
                    {
                        if (location?.Coordinates != null && StateManager != null)
                        {
                            StateManager.LastKnownLocation = location.Coordinates;
                        }
                    }, error => { });
                }
                catch (System.Exception ex)
                {
                    Logger?.Error(ex);
                }
            }
        }
    }
}
