/*
 * Gathers a guest's first name, last name and e-mail, prefilled from any guest record already in
 * the state manager. On success it stores them as a new guest record and resumes checkout after
 * the sign-in step. Validation stops at the first failing field and returns that field's code.
 */
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// A guest's first name, last name and e-mail for the order.
    /// </summary>
    public class GuestUserInfoViewModel : CheckoutViewModelBase
    {
        /// <summary>
        /// Codes passed to Fail so the caller can tell which field failed.
        /// </summary>
        public const int FirstNameMissing = 101;
        public const int LastNameMissing = 102;
        public const int EmailInvalid = 103;
        private string _firstName;
        private string _lastName;
        private string _emailAddress;
        private string _phoneNumber;

        public GuestUserInfoViewModel()
        {
            ContinueGuestCheckoutCommand = CreateCommand(ContinueAsync);
            // The state manager may be unset here, so every read is null-conditional and the
            // fields then stay null.
            var guest = StateManager?.Guest;
            _firstName = guest?.FirstName;
            _lastName = guest?.LastName;
            _emailAddress = guest?.EmailAddress;
            _phoneNumber = guest?.PhoneNumber;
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
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { SetProperty(ref _phoneNumber, value); }
        }
        public IMvxCommand ContinueGuestCheckoutCommand { get; }

        private async Task<int> ContinueAsync()
        {
            if (string.IsNullOrWhiteSpace(FirstName))
            {
                return Fail("GuestUserInfo_FirstNameRequired", FirstNameMissing);
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                return Fail("GuestUserInfo_LastNameRequired", LastNameMissing);
            }

            if (!IsEmail(EmailAddress))
            {
                return Fail("GuestUserInfo_EmailRequired", EmailInvalid);
            }

            // Names and e-mail are trimmed. A blank phone keeps the number from the previous guest
            // record, so a number collected earlier is not lost.
            StateManager.Guest = new GuestInfo
            {
                FirstName = FirstName.Trim(),
                LastName = LastName.Trim(),
                EmailAddress = EmailAddress.Trim(),
                PhoneNumber = string.IsNullOrWhiteSpace(PhoneNumber) ? StateManager.Guest?.PhoneNumber : PhoneNumber.Trim()
            };

            // Reporting SignIn as done means the chain next checks the phone number and then
            // custom fields.
            await ContinueCheckoutAsync(CheckoutStep.SignIn);
            return CommandSucceeded;
        }
    }
}
