using System;
using System.Threading.Tasks;
using AppCore.Configuration;
using AppCore.ViewModels.Checkout;
using MvvmCross.Platform;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// Signing in through an external provider's page (in the web view, or in the browser, whose
    /// redirect comes back as a link of the app's scheme).
    /// </summary>
    public class ExternalLoginViewModel : CheckoutViewModelBase
    {
        private static WeakReference<ExternalLoginViewModel> _pending;

        private AuthenticationProvider _provider;
        private bool _isCheckout;
        private Uri _externalAuthUri;
        private bool _externalLoginInProcess;

        public string Title => GetText("ExternalLogin_Title");

        /// <summary>
        /// Show the provider's page in the app's web view rather than the browser.
        /// </summary>
        public bool ForceWebView => Configuration?.ForceWebViewLogin ?? false;

        public Uri ExternalAuthUri
        {
            get => _externalAuthUri;
            private set => SetProperty(ref _externalAuthUri, value);
        }

        /// <summary>
        /// True while the browser is open for the sign-in; still true on return means it failed.
        /// </summary>
        public bool ExternalLoginInProcess
        {
            get => _externalLoginInProcess;
            set => SetProperty(ref _externalLoginInProcess, value);
        }

        /// <summary>
        /// Where the provider's page sends the result ("dalvedex://externallogin?token=...").
        /// </summary>
        public string ReturnUri => (Configuration?.UrlScheme ?? "dalvedex") + "://externallogin";

        public void Init(AuthenticationProvider provider, bool isCheckout = false)
        {
            _provider = provider;
            _isCheckout = isCheckout;
        }

        protected override Task<bool> LoadAsync()
        {
            var url = ApiClient.GetExternalLoginUrl(_provider.ToString().ToLowerInvariant(), ReturnUri);
            ExternalAuthUri = new Uri(url);
            _pending = new WeakReference<ExternalLoginViewModel>(this);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Signs in the user of the token the provider returned, then leaves the screen.
        /// </summary>
        public async Task CompleteExternalLoginAsync(string token)
        {
            ExternalLoginInProcess = false;
            var result = await RunSafeAsync(async () =>
            {
                ApiClient.AuthToken = token;
                var user = await ApiClient.GetUserAsync();
                user.AuthToken = user.AuthToken ?? token;
                StateManager.CurrentUser = user;
                StateManager.Guest = null;
                return CommandSucceeded;
            });

            if (result == CommandFailed)
            {
                ApiClient.AuthToken = StateManager.CurrentUser?.AuthToken;
                ExternalLoginInProcess = true;
                return;
            }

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

        /// <summary>
        /// The provider reported a failure: the screen offers to try again.
        /// </summary>
        public void ExternalLoginFailed(string error)
        {
            ExternalLoginInProcess = true;
            ShowMessage(string.IsNullOrEmpty(error) ? GetText("ExternalLogin_Failed") : error);
        }

        /// <summary>
        /// Completes the sign-in of the external-login screen that is open (a redirect that came
        /// back as a link); without one, signs the token's user in directly.
        /// </summary>
        public static async Task CompletePendingLoginAsync(string token)
        {
            if (_pending != null && _pending.TryGetTarget(out var viewModel))
            {
                await viewModel.CompleteExternalLoginAsync(token);
                return;
            }

            if (Mvx.TryResolve<OloApiClient.IOloClient>(out var client) && Mvx.TryResolve<Services.IStateManager>(out var state))
            {
                client.AuthToken = token;
                var user = await client.GetUserAsync();
                user.AuthToken = user.AuthToken ?? token;
                state.CurrentUser = user;
            }
        }
    }
}
