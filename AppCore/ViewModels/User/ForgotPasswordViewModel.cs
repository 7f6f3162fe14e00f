using System.Text.RegularExpressions;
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
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        private string _emailAddress;
        private bool _isSent;

        public ForgotPasswordViewModel()
        {
            ResetPasswordCommand = CreateCommand(ResetAsync);
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set => SetProperty(ref _emailAddress, value);
        }

        /// <summary>
        /// True once the reset was sent (the confirmation shows).
        /// </summary>
        public bool IsSent
        {
            get => _isSent;
            private set => SetProperty(ref _isSent, value);
        }

        public IMvxCommand ResetPasswordCommand { get; }

        public void Init(string emailAddress = null)
        {
            EmailAddress = emailAddress;
        }

        private async Task<int> ResetAsync()
        {
            if (string.IsNullOrWhiteSpace(EmailAddress) || !EmailPattern.IsMatch(EmailAddress.Trim()))
            {
                ShowMessage(GetText("ForgotPassword_InvalidEmail"));
                return ErrorCode.InValidated_EMailAddress;
            }

            await ApiClient.ForgotPasswordAsync(EmailAddress.Trim());
            IsSent = true;
            ShowMessage(GetText("ForgotPassword_Sent"), CloseSelf);
            return CommandSucceeded;
        }
    }
}
