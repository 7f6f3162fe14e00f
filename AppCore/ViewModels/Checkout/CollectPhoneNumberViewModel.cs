/*
 * Collects a phone number during checkout and saves it, through the API for a signed-in user or on
 * the guest record otherwise. It then resumes the checkout chain after the phone step.
 */
using System.Linq;
using System.Threading.Tasks;
using AppCore.Domain.Enums;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The phone number for the order, asked when the user or guest has none.
    /// </summary>
    public class CollectPhoneNumberViewModel : CheckoutViewModelBase
    {
        private string _phoneNumber;

        public CollectPhoneNumberViewModel() => CollectNumberCommand = CreateCommand(CollectAsync);

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { SetProperty(ref _phoneNumber, value); }
        }
        public IMvxCommand CollectNumberCommand { get; }

        private async Task<int> CollectAsync()
        {
            // Only the digits are kept and stored, so "(555) 123-4567" becomes "5551234567". That
            // is ten digits and passes; fewer than ten fails.
            var digits = new string((PhoneNumber ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digits.Length < 10)
            {
                return Fail("Phone_Invalid", ErrorCode.InValidated_PhoneNumber);
            }

            if (IsUserLoggedIn)
            {
                var user = CurrentUser;
                user.PhoneNumber = digits;
                var updated = await ApiClient.UpdateUserAsync(user);
                if (updated != null)
                {
                    // The update's reply may lack an auth token, in which case the old one is
                    // kept.
                    updated.AuthToken = updated.AuthToken ?? user.AuthToken;
                    StateManager.CurrentUser = updated;
                }
            }
            else
            {
                // A guest record is created here if none exists yet.
                var guest = StateManager.Guest ?? new GuestInfo();
                guest.PhoneNumber = digits;
                StateManager.Guest = guest;
            }

            await ContinueCheckoutAsync(CheckoutStep.Phone);
            return CommandSucceeded;
        }
    }
}
