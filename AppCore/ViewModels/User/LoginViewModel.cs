/*
 * Handles sign-in by e-mail and password, and opens the other account screens. LoginCommand checks
 * the fields, calls the server and stores the user. It then either continues checkout or closes.
 * The external provider buttons come from the brand configuration and lead to the external sign-in
 * screen, which carries the checkout flag along. Init decides whether the screen is part of
 * checkout, which changes the title and what happens after sign-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Configuration;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// Signing in with e-mail and password or an external provider; in checkout, going on as a guest.
    /// </summary>
    public class LoginViewModel : CheckoutViewModelBase
    {
        /// <summary>
        /// These are LoginCommand results, so the view can tell which field to mark.
        /// </summary>
        public const int EmailMissing = 101;
        public const int PasswordWrong = 201;
        private string _emailAddress;
        private string _password;
        private Uri _externalAuthUri;
        private bool _isCheckout;

        public LoginViewModel()
        {
            LoginCommand = CreateCommand(LoginAsync);
            // A button passes its provider. With no parameter, the first provider that is not
            // Native is used. For example, with [Native, Default, X] that is Default.
            StartExternalLoginCommand = CreateSyncCommand<object>(p => StartExternalLogin(p is AuthenticationProvider provider ? provider : BrandProviders.FirstOrDefault(x => x != AuthenticationProvider.Native)));
            CreateAccountCommand = CreateSyncCommand(() => ShowViewModel<CreateAccountViewModel>(new { isCheckout = _isCheckout }));
            // The typed e-mail pre-fills the reset screen.
            ForgotPasswordCommand = CreateSyncCommand(() => ShowViewModel<ForgotPasswordViewModel>(new { emailAddress = EmailAddress }));
            ContinueAsGuestCommand = CreateSyncCommand(() => ShowViewModel<GuestUserInfoViewModel>());
        }

        public string Title => GetText(IsCheckout ? "Login_Title_Checkout" : "Login_Title");
        public bool IsCheckout
        {
            get { return _isCheckout; }
            private set { SetProperty(ref _isCheckout, value); }
        }
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        /// <summary>The provider buttons: Native is the form above, and Default (the brand's own provider, whose name no
        /// Android resource can carry) is the form's "other way" link (a parameterless StartExternalLoginCommand).</summary>
        public IList<AuthenticationProvider> ExternalAuthenticationProviders =>
            BrandProviders.Where(p => p != AuthenticationProvider.Native && p != AuthenticationProvider.Default).ToList();

        /// <summary>
        /// True when any configured provider is not Native, Default included.
        /// </summary>
        public bool HasExternalLogin => BrandProviders.Any(p => p != AuthenticationProvider.Native);
        /// <summary>
        /// Without configuration there are no providers, so no external buttons show and
        /// HasExternalLogin is false.
        /// </summary>
        private IList<AuthenticationProvider> BrandProviders => Configuration?.AuthenticationProviders ?? new List<AuthenticationProvider>();

        public Uri ExternalAuthUri
        {
            get { return _externalAuthUri; }
            private set { SetProperty(ref _externalAuthUri, value); }
        }
        public IMvxCommand LoginCommand { get; }
        public IMvxCommand StartExternalLoginCommand { get; }
        public IMvxCommand CreateAccountCommand { get; }
        public IMvxCommand ForgotPasswordCommand { get; }
        public IMvxCommand ContinueAsGuestCommand { get; }

        public void Init(bool isCheckout = false)
        {
            IsCheckout = isCheckout;
            // Title depends on IsCheckout, but SetProperty notifies only IsCheckout itself.
            RaisePropertyChanged(nameof(Title));
        }

        private async Task<int> LoginAsync()
        {
            // An e-mail made only of spaces counts as missing. The password is only checked for
            // being empty.
            if (string.IsNullOrWhiteSpace(EmailAddress)) return Fail("Login_EmailRequired", EmailMissing);
            if (string.IsNullOrEmpty(Password)) return Fail("Login_PasswordRequired", PasswordWrong);
            OloApiClient.Entities.User user;
            try
            {
                user = await ApiClient.SignInAsync(EmailAddress.Trim(), Password);
            }
            catch (OloApiClient.OloApiException ex)
            {
                Password = string.Empty;
                ShowMessage(ex.Message);
                return PasswordWrong;
            }

            // The password is cleared on success as well, so it does not stay in the view model.
            Password = string.Empty;
            SignedIn(user);
            return CommandSucceeded;
        }

        private void SignedIn(OloApiClient.Entities.User user)
        {
            StateManager.CurrentUser = user;
            StateManager.Guest = null;
            if (IsCheckout)
            {
                // Checkout continues without waiting here, so the command returns right away.
                _ = ContinueCheckoutAsync(CheckoutStep.SignIn);
            }
            else
            {
                // Outside checkout, the login screen simply closes and leaves the user on the
                // screen it was opened from.
                CloseSelf();
            }
        }

        private void StartExternalLogin(AuthenticationProvider provider)
        {
            ShowViewModel<ExternalLoginViewModel>(new { provider, isCheckout = IsCheckout });
        }
    }
}
