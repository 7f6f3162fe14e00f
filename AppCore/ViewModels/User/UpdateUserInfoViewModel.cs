/*
 * Edits the signed-in user's name, e-mail and phone. LoadAsync fills the fields from a fresh
 * server copy of the user, which fails when signed out. The update command checks the fields in
 * order, writes the trimmed values onto CurrentUser, and sends it. The server's answer then
 * replaces the stored user, keeping the old token if the answer has none.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The signed-in user's names and e-mail.
    /// </summary>
    public class UpdateUserInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// These are command results naming the field at fault. Saved is -1, which keeps it apart
        /// from them.
        /// </summary>
        public const int FirstNameMissing = 0;
        public const int LastNameMissing = 1;
        public const int EmailInvalid = 2;
        public const int Saved = -1;
        private string _firstName;
        private string _lastName;
        private string _emailAddress;
        private string _phoneNumber;

        public UpdateUserInfoViewModel() => UpdateInfoCommand = CreateCommand(UpdateAsync);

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
        public IMvxCommand UpdateInfoCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            if (!IsUserLoggedIn)
            {
                return false;
            }

            // The form comes from the server rather than from CurrentUser, so values changed
            // elsewhere show up.
            var user = await ApiClient.GetUserAsync();
            FirstName = user.FirstName;
            LastName = user.LastName;
            EmailAddress = user.EmailAddress;
            PhoneNumber = user.PhoneNumber;
            return true;
        }

        private async Task<int> UpdateAsync()
        {
            // Names made only of spaces count as missing. The checks stop at the first failure, in
            // the order first name, last name, e-mail.
            if (string.IsNullOrWhiteSpace(FirstName)) return Fail("UpdateUserInfo_FirstNameRequired", FirstNameMissing);
            if (string.IsNullOrWhiteSpace(LastName)) return Fail("UpdateUserInfo_LastNameRequired", LastNameMissing);
            if (!IsEmail(EmailAddress)) return Fail("UpdateUserInfo_InvalidEmail", EmailInvalid);
            var user = CurrentUser;
            user.FirstName = FirstName.Trim();
            user.LastName = LastName.Trim();
            user.EmailAddress = EmailAddress.Trim();
            // The phone number is neither checked nor trimmed, and it is sent as typed.
            user.PhoneNumber = PhoneNumber;
            var updated = await ApiClient.UpdateUserAsync(user);
            // If the response carries no token, the one already held is kept, so the user stays
            // signed in.
            updated.AuthToken = updated.AuthToken ?? user.AuthToken;
            // The stored user is replaced only after the server accepted the update.
            StateManager.CurrentUser = updated;
            ShowMessage(GetText("UpdateUserInfo_Saved"), CloseSelf);
            return Saved;
        }
    }
}
