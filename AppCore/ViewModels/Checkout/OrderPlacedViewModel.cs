using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Location;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>The confirmation of the order just placed.</summary>
    public class OrderPlacedViewModel : OrderDisplayViewModelBase
    {
        public OrderPlacedViewModel() => DisplayLocationPermissionPromptCommand = CreateSyncCommand(DisplayLocationPermissionPrompt);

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
