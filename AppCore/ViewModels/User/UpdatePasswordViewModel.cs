/*
 * Changes the signed-in user's password. The command checks the fields in order: current password
 * present, new password at least 8 characters, confirmation equal. It then sends both passwords
 * and lets the server judge the current one. Each failure returns a code that names the field at
 * fault, and success clears the fields and closes the screen.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// Changes the signed-in user's password (the current one is checked by the server).
    /// </summary>
    public class UpdatePasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// These are command results for the view. Saved is -1 so that it cannot be confused with
        /// the field codes 0 to 2.
        /// </summary>
        public const int CurrentPasswordWrong = 0;
        public const int NewPasswordInvalid = 1;
        public const int ConfirmationMismatch = 2;
        public const int Saved = -1;
        private string _password;
        private string _newPassword;
        private string _confirmNewPassword;

        public UpdatePasswordViewModel() => UpdatePasswordCommand = CreateCommand(UpdateAsync);

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
        public string NewPassword
        {
            get { return _newPassword; }
            set { SetProperty(ref _newPassword, value); }
        }
        public string ConfirmNewPassword
        {
            get { return _confirmNewPassword; }
            set { SetProperty(ref _confirmNewPassword, value); }
        }
        public IMvxCommand UpdatePasswordCommand { get; }

        /// <summary>
        /// Loading fails when signed out. Nothing is fetched.
        /// </summary>
        protected override Task<bool> LoadAsync() => Task.FromResult(IsUserLoggedIn);

        private async Task<int> UpdateAsync()
        {
            if (string.IsNullOrEmpty(Password)) return Fail("UpdatePassword_CurrentRequired", CurrentPasswordWrong);
            // The length is counted in characters. For example, a 7-character password fails and
            // an 8-character one passes.
            if (string.IsNullOrEmpty(NewPassword) || NewPassword.Length < 8) return Fail("UpdatePassword_InvalidPassword", NewPasswordInvalid);
            // The comparison is exact, so case and spaces count.
            if (NewPassword != ConfirmNewPassword) return Fail("UpdatePassword_PasswordMismatch", ConfirmationMismatch);
            try
            {
                await ApiClient.ChangePasswordAsync(Password, NewPassword);
            }
            catch (OloApiException ex)
            {
                ShowMessage(ex.Message);
                return CurrentPasswordWrong;
            }

            // All three fields are cleared only after the server accepted the change.
            Password = NewPassword = ConfirmNewPassword = string.Empty;
            ShowMessage(GetText("UpdatePassword_Saved"), CloseSelf);
            return Saved;
        }
    }
}
