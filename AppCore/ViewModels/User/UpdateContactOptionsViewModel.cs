/*
 * Edits the signed-in user's contact preferences. LoadAsync copies the three flags from the server
 * into bindable properties, which fails when signed out. The update command sends all three
 * current values together and closes after a confirmation message.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The signed-in user's contact (or ordering) preferences.
    /// </summary>
    public class UpdateContactOptionsViewModel : ViewModelBase
    {
        private bool _emailOptIn;
        private bool _smsOptIn;
        private bool _orderStatusSms;

        public UpdateContactOptionsViewModel() => UpdateOptionsCommand = CreateCommand(UpdateAsync);

        public bool EmailOptIn
        {
            get { return _emailOptIn; }
            set { SetProperty(ref _emailOptIn, value); }
        }
        public bool SmsOptIn
        {
            get { return _smsOptIn; }
            set { SetProperty(ref _smsOptIn, value); }
        }
        public bool OrderStatusSms
        {
            get { return _orderStatusSms; }
            set { SetProperty(ref _orderStatusSms, value); }
        }
        /// <summary>
        /// Reads false when no user is set.
        /// </summary>
        public bool SupportsOnlyThirdPartyAuthentication => CurrentUser?.IsExternal ?? false;
        public IMvxCommand UpdateOptionsCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            if (!IsUserLoggedIn)
            {
                // A signed-out user gets a failed load and no request.
                return false;
            }

            var options = await ApiClient.GetContactOptionsAsync();
            EmailOptIn = options.EmailOptIn;
            SmsOptIn = options.SmsOptIn;
            OrderStatusSms = options.OrderStatusSms;
            return true;
        }

        private async Task<int> UpdateAsync()
        {
            // All three flags are sent every time, not only the changed ones.
            await ApiClient.UpdateContactOptionsAsync(new ContactOptions
            {
                EmailOptIn = EmailOptIn,
                SmsOptIn = SmsOptIn,
                OrderStatusSms = OrderStatusSms
            });
            // The screen closes once the message has been handled.
            ShowMessage(GetText("UpdateContactOptions_Saved"), CloseSelf);
            return CommandSucceeded;
        }
    }
}
