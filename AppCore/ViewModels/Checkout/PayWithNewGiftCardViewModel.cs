/*
 * Takes a gift card number and PIN, asks the server for the card's balance, and turns the checked
 * card into a payment no larger than that balance. A missing PIN does not fail with a message.
 * Instead it raises OnPinRequested so the view can ask for one, and returns a non-success code, so
 * the base stops before filling the payment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OloApiClient;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Part of the total paid with a gift card; its PIN is asked in a dialog and the card is checked with the server.
    /// </summary>
    public class PayWithNewGiftCardViewModel : PaymentOptionViewModelBase
    {
        private string _cardNumber;
        private string _pin;
        private bool _accountIsValid;
        private decimal? _balance;
        public event EventHandler OnPinRequested;
        public event EventHandler OnAddPaymentCommandFinished;

        public string CardNumber
        {
            get { return _cardNumber; }
            set
            {
                // Any change to the number invalidates an earlier balance check.
                if (SetProperty(ref _cardNumber, value))
                {
                    AccountIsValid = false;
                }
            }
        }

        public string Pin
        {
            get { return _pin; }
            set { SetProperty(ref _pin, value); }
        }
        public int MaxPinLength => 8;
        public bool AccountIsValid
        {
            get { return _accountIsValid; }
            private set { SetProperty(ref _accountIsValid, value); }
        }
        public decimal? Balance
        {
            get { return _balance; }
            private set { SetProperty(ref _balance, value); }
        }
        protected override PaymentType PaymentType => PaymentType.GiftCard;

        protected override async Task<int> ValidateAsync()
        {
            var number = new string((CardNumber ?? string.Empty).Where(char.IsDigit).ToArray());
            if (number.Length < 8)
            {
                return Fail("PaymentOptions_InvalidGiftCard", FocusControl_CardNumber);
            }

            if (string.IsNullOrEmpty(Pin))
            {
                OnPinRequested?.Invoke(this, EventArgs.Empty);
                return FocusControl_CardNumber;
            }

            try
            {
                var balance = await ApiClient.GetGiftCardBalanceAsync(number, Pin);
                Balance = balance.Balance;
                AccountIsValid = true;
            }
            catch (OloApiException)
            {
                // A rejected card clears its validity and PIN, so the next try asks for the PIN
                // again. The exception is then rethrown to the command.
                AccountIsValid = false;
                Pin = string.Empty;
                throw;
            }

            // Caps the amount at the balance: an Amount of 25 on a balance of 10 becomes 10. The
            // base's amount checks ran before this, so the lower amount still fits.
            if (Balance.HasValue && Amount > Balance.Value)
            {
                Amount = Balance.Value;
            }

            return CommandSucceeded;
        }

        protected override void FillPayment(PaymentMethod payment)
        {
            // Stored as digits only, matching the number whose balance was checked.
            payment.GiftCardNumber = new string((CardNumber ?? string.Empty).Where(char.IsDigit).ToArray());
            payment.Pin = Pin;
            // Raised before the screen closes: its view stops listening then, and the PIN dialog closes on this.
            OnAddPaymentCommandFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
