/*
 * Account sign-up form that can also run inside checkout. The create command validates in a fixed
 * order and sends a CreateUserRequest. It stores the returned user as current and clears the
 * guest. It then empties both password fields and either continues checkout from the sign-in step
 * or goes home, depending on the flag Init received. A separate command lets the user pick the
 * country from the Countries list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Services;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// A new account: e-mail, password and its confirmation, names, country; signs the user in.
    /// </summary>
    public class CreateAccountViewModel : CheckoutViewModelBase
    {
        /// <summary>
        /// Codes 1 to 5 follow the order of the checks in CreateAccountAsync, so the first failing
        /// field decides the code.
        /// </summary>
        public const int EmailInvalid = 1;
        public const int PasswordInvalid = 2;
        public const int ConfirmationMismatch = 3;
        public const int FirstNameMissing = 4;
        public const int LastNameMissing = 5;
        /// <summary>
        /// Set by Init; it chooses between continuing checkout and going home after creation.
        /// </summary>
        private bool _isCheckout;
        private string _emailAddress;
        private string _password;
        private string _confirmPassword;
        private string _firstName;
        private string _lastName;
        private string _phoneNumber;
        /// <summary>
        /// Defaults to the first entry of Countries, the same list SelectCountryAsync indexes.
        /// </summary>
        private string _country = Countries[0];
        private bool _emailOptIn;

        public CreateAccountViewModel()
        {
            CreateAccountCommand = CreateCommand(CreateAccountAsync);
            SelectCountryCommand = CreateCommand(SelectCountryAsync);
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
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value); }
        }
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { SetProperty(ref _phoneNumber, value); }
        }
        public string Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value); }
        }
        public bool EmailOptIn
        {
            get { return _emailOptIn; }
            set { SetProperty(ref _emailOptIn, value); }
        }
        public IMvxCommand CreateAccountCommand { get; }
        public IMvxCommand SelectCountryCommand { get; }

        public void Init(bool isCheckout = false) => _isCheckout = isCheckout;

        private async Task<int> CreateAccountAsync()
        {
            if (!IsEmail(EmailAddress)) return Fail("CreateAccount_InvalidEmail", EmailInvalid);
            // A password needs at least 8 characters counted as typed, spaces included; "abcdefg"
            // (7) fails.
            if (string.IsNullOrEmpty(Password) || Password.Length < 8) return Fail("CreateAccount_InvalidPassword", PasswordInvalid);
            // Exact, case-sensitive comparison, reached only once the password itself passed.
            if (Password != ConfirmPassword) return Fail("CreateAccount_PasswordMismatch", ConfirmationMismatch);
            if (string.IsNullOrWhiteSpace(FirstName)) return Fail("CreateAccount_FirstNameRequired", FirstNameMissing);
            if (string.IsNullOrWhiteSpace(LastName)) return Fail("CreateAccount_LastNameRequired", LastNameMissing);
            // E-mail and names are trimmed; the password and phone number are sent exactly as
            // entered.
            var user = await ApiClient.CreateUserAsync(new CreateUserRequest
            {
                EmailAddress = EmailAddress.Trim(),
                Password = Password,
                FirstName = FirstName.Trim(),
                LastName = LastName.Trim(),
                PhoneNumber = PhoneNumber,
                Country = Country,
                EmailOptIn = EmailOptIn
            });

            StateManager.CurrentUser = user;
            // The new account replaces any guest identity.
            StateManager.Guest = null;
            // Both password fields are cleared only after the account exists, so a failed call
            // leaves them in place.
            Password = ConfirmPassword = string.Empty;
            if (_isCheckout)
            {
                // Checkout resumes from the sign-in step, since the new user is now signed in.
                await ContinueCheckoutAsync(CheckoutStep.SignIn);
            }
            else
            {
                ShowHome();
            }

            return CommandSucceeded;
        }

        private async Task<int> SelectCountryAsync()
        {
            // A country not in the list gives -1 as the initial selection; a null result means no
            // choice, which keeps the current country.
            var index = await ChooseAsync(GetText("CreateAccount_Country"), Countries, Array.IndexOf(Countries, Country));
            if (index.HasValue)
            {
                Country = Countries[index.Value];
            }

            return CommandSucceeded;
        }
    }
}
