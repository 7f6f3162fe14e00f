/*
 * Requests a password reset e-mail. The address can be pre-filled through Init; the login screen
 * passes its own field this way. The reset command checks the address, sends it trimmed and closes
 * after the confirmation message.
 */
using System.Threading.Tasks;
using AppCore.Domain.Enums;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// Asks the server to send a password reset to an e-mail address.
    /// </summary>
    public class ForgotPasswordViewModel : ViewModelBase
    {
        private string _emailAddress;

        public ForgotPasswordViewModel() => ResetPasswordCommand = CreateCommand(ResetAsync);

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }
        public IMvxCommand ResetPasswordCommand { get; }

        public void Init(string emailAddress = null) => EmailAddress = emailAddress;

        private async Task<int> ResetAsync()
        {
            // An invalid address stops the command before any request is made and returns its
            // error code to the view.
            if (!IsEmail(EmailAddress)) return Fail("ForgotPassword_InvalidEmail", ErrorCode.InValidated_EMailAddress);
            await ApiClient.ForgotPasswordAsync(EmailAddress.Trim());
            // The screen closes only once the message has been handled.
            ShowMessage(GetText("ForgotPassword_Sent"), CloseSelf);
            return CommandSucceeded;
        }
    }
}
