using System;
using AppCore;

namespace AppCoreUI.Droid
{
    /// <summary>
    /// Shows and hides the app's loading indicator for callers outside a view model, through the
    /// registered display.
    /// </summary>
    public class LoadingIndicator
    {
        private readonly ILoadingIndicatorDisplay _display;

        public LoadingIndicator(ILoadingIndicatorDisplay display)
        {
            _display = display;
        }

        public event EventHandler LoadingDismissed
        {
            add { _display.LoadingDismissed += value; }
            remove { _display.LoadingDismissed -= value; }
        }

        public bool IsShowing => _display.IsShowing;

        public void Show()
        {
            _display.ShowIndicator(null);
        }

        public void Hide()
        {
            _display.HideIndicator();
        }
    }
}
