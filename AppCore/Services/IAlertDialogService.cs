using System;
using System.Threading.Tasks;
using AppCore.Data.Entities;

namespace AppCore.Services
{
    /// <summary>Shows a message with one OK button; each task ends when the user presses OK.</summary>
    public interface IAlertDialogService
    {
        Task ShowAsync(string message, Action<int> onComplete = null, bool usePresentingViewControllerForAlerts = false);
        Task ShowAsync(string message, Action<int> onComplete, string title, string okButton, bool usePresentingViewControllerForAlerts = false);
        Task ShowAsync(UserMessagePayload payload);
        Task ShowAsync(UserMessagePayload payload, string title, string okButton);
    }
}
