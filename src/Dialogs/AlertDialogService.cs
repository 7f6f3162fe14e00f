/*
 * Shows modal alert dialogs on the Android main thread and turns each one into a Task that
 * completes when the user taps its single positive button. Both ShowAsync overloads post their
 * work to the application's synchronization context. There they build the dialog with
 * OloAlertDialogBuilder on the current top activity, show it, then request accessibility focus on
 * its title or message.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using AppCoreUI.DroidResources;
using MvvmCross.Localization;
using MvvmCross.Platform.Droid.Platform;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Dialogs
{
    public class AlertDialogService : AppCore.Services.AlertDialogServiceBase
    {
        private readonly IMvxAndroidCurrentTopActivity _context;

        public AlertDialogService(IMvxAndroidCurrentTopActivity context, IMvxLanguageBinder language) : base(language)
        {
            _context = context;
        }

        public override Task ShowAsync(string message, Action<int> onComplete, string title, string okButton, bool usePresentingViewControllerForAlerts = false)
        {
            var tcs = new TaskCompletionSource<object>();

            // Posting queues the lambda on the main thread, so the method returns its task at
            // once, even when called from a background thread.
            Android.App.Application.SynchronizationContext.Post(ignored =>
            {
                // Without a top-activity provider no dialog is shown and the returned task is
                // never completed.
                if (_context == null) { return; }

                var builder = new OloAlertDialogBuilder(_context.Activity)
                    .SetCancelable(false)
                    .SetMessage(message)
                    .SetTitle(title)
                    .SetPositiveButtonLegacy(okButton, (a, c) =>
                    {
                        // The index is always 0 because this dialog has only one button.
                        onComplete?.Invoke(0);
                        tcs.SetResult(null);
                    });

                builder.Show();
                builder.SetDialogAdaFocus(350);
            },
            null);

            return tcs.Task;
        }

        public override Task ShowAsync(AppCore.Data.Entities.UserMessagePayload payload, string title, string okButton)
        {
            var tcs = new TaskCompletionSource<object>();

            Android.App.Application.SynchronizationContext.Post(ignored =>
            {
                if (_context == null) { return; }

                var builder = new OloAlertDialogBuilder(_context.Activity)
                    .SetMessage(payload.Message)
                    .SetTitle(title)
                    .SetPositiveButtonLegacy(okButton, (a,c) =>
                    {
                        // The payload's Id goes back to its own AfterCloseAction so the caller can
                        // tell which message was closed.
                        payload.AfterCloseAction?.Invoke(payload.Id);
                        tcs.SetResult(null);
                    });

                builder.Show();
                builder.SetDialogAdaFocus(350);
            },
            null);

            return tcs.Task;
        }
    }
}
