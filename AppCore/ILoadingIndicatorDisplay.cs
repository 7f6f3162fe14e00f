using System;

namespace AppCore
{
    /// <summary>
    /// The platform's blocking loading indicator.
    /// </summary>
    public interface ILoadingIndicatorDisplay
    {
        event EventHandler LoadingDismissed;
        bool IsShowing { get; }
        void ShowIndicator(string message);
        void HideIndicator();
    }
}
