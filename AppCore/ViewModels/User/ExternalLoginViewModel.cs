/*
 * Signs a user in through an external provider. LoadAsync builds the provider's sign-in URL with
 * the app's return link and records this screen in a static weak reference, Pending. When the
 * redirect comes back, CompletePendingLoginAsync hands the token to that screen if it is still
 * alive. Otherwise it signs in directly through the resolved client and state manager. On success
 * the screen continues checkout or goes home. On failure the previous token is put back and the
 * in-process flag is raised again.
 */
using System;
using System.Threading.Tasks;
using AppCore.Configuration;
using AppCore.ViewModels.Checkout;
using MvvmCross.Platform;

namespace AppCore.ViewModels.User
{
    /// <summary>Signing in through an external provider's page (in the web view, or in the browser, whose redirect comes back
    /// as a link of the app's scheme).</summary>
    public class ExternalLoginViewModel : CheckoutViewModelBase
    {
        /// <summary>
        /// Weak, so a closed screen can still be collected. It is set in LoadAsync and cleared
        /// after a successful completion.
        /// </summary>
        private static WeakReference<ExternalLoginViewModel> _pending;
        private AuthenticationProvider _provider;
        private bool _isCheckout;
        private Uri _externalAuthUri;
        private bool _externalLoginInProcess;
        public string Title => GetText("ExternalLogin_Title");
        public bool ForceWebView => Configuration?.ForceWebViewLogin ?? false;
        public Uri ExternalAuthUri
        {
            get { return _externalAuthUri; }
            private set { SetProperty(ref _externalAuthUri, value); }
        }
        public bool ExternalLoginInProcess
        {
            get { return _externalLoginInProcess; }
            set { SetProperty(ref _externalLoginInProcess, value); }
        }
        public string ReturnUri => (Configuration?.UrlScheme ?? "dalvedex") + "://externallogin";

        public void Init(AuthenticationProvider provider, bool isCheckout = false)
        {
            _provider = provider;
            _isCheckout = isCheckout;
        }

        protected override Task<bool> LoadAsync()
        {
            // The provider name is sent in lower case, so Default becomes "default".
            var url = ApiClient.GetExternalLoginUrl(_provider.ToString().ToLowerInvariant(), ReturnUri);
            ExternalAuthUri = new Uri(url);
            _pending = new WeakReference<ExternalLoginViewModel>(this);
            return Task.FromResult(true);
        }

        public async Task CompleteExternalLoginAsync(string token)
        {
            // The flag is cleared while the token is being checked and raised again below if the
            // check fails.
            ExternalLoginInProcess = false;
            var result = await RunSafeAsync(async () =>
            {
                ApiClient.AuthToken = token;
                var user = await ApiClient.GetUserAsync();
                // If the server's user carries no token, the one from the redirect is kept.
                user.AuthToken = user.AuthToken ?? token;
                StateManager.CurrentUser = user;
                StateManager.Guest = null;
                return CommandSucceeded;
            });

            if (result == CommandFailed)
            {
                // Puts back the token of whoever was signed in before, or none, so a rejected
                // token stays out of later calls.
                ApiClient.AuthToken = StateManager.CurrentUser?.AuthToken;
                ExternalLoginInProcess = true;
                return;
            }

            // Only a successful sign-in stops this screen from receiving later redirects.
            _pending = null;
            if (_isCheckout)
            {
                await ContinueCheckoutAsync(CheckoutStep.SignIn);
            }
            else
            {
                ShowHome();
            }
        }

        public void ExternalLoginFailed(string error)
        {
            ExternalLoginInProcess = true;
            Logger?.Warning("External sign-in failed: " + error);
            ShowMessage(GetText("ExternalLogin_Failed"));
        }

        /// <summary>
        /// The sign-in screen waiting for the provider's redirect, if any.
        /// </summary>
        public static ExternalLoginViewModel Pending => _pending != null && _pending.TryGetTarget(out var viewModel) ? viewModel : null;

        /// <summary>
        /// Called with the token from the redirect link. It works whether or not the sign-in screen
        /// still exists.
        /// </summary>
        public static async Task CompletePendingLoginAsync(string token)
        {
            if (Pending != null)
            {
                // While the screen is alive, the full path runs, with guest reset, navigation and
                // error handling.
                await Pending.CompleteExternalLoginAsync(token);
                return;
            }

            // This is the fallback for when no screen is waiting. It sets the user but neither
            // clears Guest nor navigates. Nothing happens when either service cannot be resolved.
            if (Mvx.TryResolve<OloApiClient.IOloClient>(out var client) && Mvx.TryResolve<Services.IStateManager>(out var state))
            {
                client.AuthToken = token;
                try
                {
                    var user = await client.GetUserAsync();
                    user.AuthToken = user.AuthToken ?? token;
                    state.CurrentUser = user;
                }
                catch (Exception)
                {
                    client.AuthToken = state.CurrentUser?.AuthToken;
                    if (Mvx.TryResolve<Services.IAlertDialogService>(out var alert))
                    {
                        // The alert is not awaited, so the method returns without waiting for it
                        // to be dismissed.
                        _ = alert.ShowAsync(Localizations.AppLanguageBinder.Current.GetText("ExternalLogin_Failed"));
                    }
                }
            }
        }
    }
}
