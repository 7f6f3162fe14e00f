/*
 * Gives the short ShowAsync overload a default title and OK text from the language binder, then
 * passes everything to the full overload that each platform subclass implements.
 */
using System;
using System.Threading.Tasks;
using AppCore.Data.Entities;
using AppCore.Localizations;
using MvvmCross.Localization;

namespace AppCore.Services
{
    /// <summary>
    /// Fills in the default title and OK text from the language texts; the platform shows the dialog.
    /// </summary>
    public abstract class AlertDialogServiceBase : IAlertDialogService
    {
        protected AlertDialogServiceBase(IMvxLanguageBinder language) => Language = language;
        protected IMvxLanguageBinder Language { get; }
        /// <summary>
        /// With no language binder the title is empty while the OK text falls back to "OK"; a
        /// binder that returns null for a key gets the same fallbacks.
        /// </summary>
        protected string DefaultTitle => Language?.GetText(TranslationKey.Alert_Title) ?? string.Empty;
        protected string DefaultOkButton => Language?.GetText(TranslationKey.Alert_Ok) ?? "OK";

        public Task ShowAsync(string message, Action<int> onComplete = null, bool usePresentingViewControllerForAlerts = false)
        {
            return ShowAsync(message, onComplete, DefaultTitle, DefaultOkButton, usePresentingViewControllerForAlerts);
        }

        public abstract Task ShowAsync(string message, Action<int> onComplete, string title, string okButton, bool usePresentingViewControllerForAlerts = false);
        public abstract Task ShowAsync(UserMessagePayload payload, string title, string okButton);
    }
}
