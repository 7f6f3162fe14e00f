using System;
using System.Threading.Tasks;

namespace AppCore.Services
{
    /// <summary>
    /// Shows a message with one OK button; each task ends when the user presses OK.
    /// </summary>
    public interface IAlertDialogService
    {
        Task ShowAsync(string message, Action<int> onComplete = null, bool usePresentingViewControllerForAlerts = false);
    }
}
