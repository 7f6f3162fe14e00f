using System;

namespace AppCore
{
    /// <summary>The platform's blocking loading indicator.</summary>
    public interface ILoadingIndicatorDisplay
    {
        event EventHandler LoadingDismissed;
        bool AutoBindLoading { get; }
        bool IsShowing { get; }
        void Initialize();
        void ShowIndicator(string message);
        void HideIndicator();
    }
}
