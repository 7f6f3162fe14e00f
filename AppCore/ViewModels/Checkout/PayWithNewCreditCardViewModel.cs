/*
 * Collects a new card's number, expiry, CVV, zip and billing country, checks them locally, and
 * writes them into the payment the base class builds when its add command runs. The base calls
 * ValidateAsync first and calls FillPayment only after a success, so FillPayment parses and
 * dereferences fields without guards. The base's default lookup never matches a credit-card
 * payment, so each submission adds a new payment. The country is picked from the shared Countries
 * list through a chooser dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Services;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>Part of the total paid with a new card: number, expiry, CVV, zip and billing country, typed or scanned with
    /// the camera.</summary>
    public class PayWithNewCreditCardViewModel : PaymentOptionViewModelBase
    {
        /// <summary>
        /// Outcomes of a camera card scan, logged by name through LogCardScanEvent.
        /// </summary>
        public enum CardScanEventType
        {
            Success,
            Cancel,
            Prompt
        }

        private string _cardNumber;
        private string _expiryMonth;
        private int? _expiryYear;
        private string _cvv;
        private string _zipCode;
        private string _country = Countries[0];
        private bool _saveOnFile;

        /// <summary>
        /// The command starts the async chooser and discards its task, so it returns before a
        /// choice is made.
        /// </summary>
        public PayWithNewCreditCardViewModel() => SelectCountryCommand = CreateSyncCommand(() => _ = SelectCountryAsync());

        public string CardNumber
        {
            get { return _cardNumber; }
            set { SetProperty(ref _cardNumber, value); }
        }
        public string ExpiryMonth
        {
            get { return _expiryMonth; }
            set { SetProperty(ref _expiryMonth, value); }
        }
        public int? ExpiryYear
        {
            get { return _expiryYear; }
            set { SetProperty(ref _expiryYear, value); }
        }
        public string CVV
        {
            get { return _cvv; }
            set { SetProperty(ref _cvv, value); }
        }
        public string ZipCode
        {
            get { return _zipCode; }
            set { SetProperty(ref _zipCode, value); }
        }
        public string Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value); }
        }
        public bool SaveOnFile
        {
            get { return _saveOnFile; }
            set { SetProperty(ref _saveOnFile, value); }
        }
        public IMvxCommand SelectCountryCommand { get; }
        protected override PaymentType PaymentType => PaymentType.CreditCard;

        /// <summary>
        /// The enum member's name, such as "Cancel", goes in as the second argument.
        /// </summary>
        public void LogCardScanEvent(CardScanEventType eventType) => LogEvent("CardScan", eventType.ToString(), string.Empty);

        protected override Task<int> ValidateAsync()
        {
            // Non-digits are dropped before counting, so "1234 5678 9012" counts as 12 digits.
            var number = Digits(CardNumber);
            if (number.Length < 12 || number.Length > 19 || !LuhnValid(number))
            {
                return Task.FromResult(Fail("PaymentOptions_InvalidCardNumber", FocusControl_CardNumber));
            }

            if (!int.TryParse(ExpiryMonth, out var month) || month < 1 || month > 12)
            {
                return Task.FromResult(Fail("PaymentOptions_InvalidExpiryMonth", FocusControl_ExpiryMonth));
            }

            if (!ExpiryYear.HasValue)
            {
                return Task.FromResult(Fail("PaymentOptions_InvalidExpiryYear", FocusControl_ExpiryYear));
            }

            // Two-digit years are read as 20xx: 27 becomes 2027, while 2027 is kept as it is.
            var year = ExpiryYear.Value < 100 ? 2000 + ExpiryYear.Value : ExpiryYear.Value;
            var now = DateTime.Now;
            // Compared against the local clock: a card expiring in the current month still passes,
            // and only earlier months fail.
            if (year < now.Year || (year == now.Year && month < now.Month))
            {
                return Task.FromResult(Fail("PaymentOptions_InvalidExpiryYear", FocusControl_ExpiryYear));
            }

            // The CVV may have 3 or 4 digits after non-digits are stripped.
            var cvv = Digits(CVV);
            if (cvv.Length < 3 || cvv.Length > 4)
            {
                return Task.FromResult(Fail("PaymentOptions_InvalidCvv", FocusControl_Cvv));
            }

            // Only a blank zip fails; its format is not checked.
            if (string.IsNullOrWhiteSpace(ZipCode))
            {
                return Task.FromResult(Fail("PaymentOptions_InvalidZip", FocusControl_ZipCode));
            }

            return Task.FromResult(CommandSucceeded);
        }

        /// <summary>
        /// Relies on ValidateAsync having passed, since int.Parse, ExpiryYear.Value and
        /// ZipCode.Trim throw on the values it rejects. The year is expanded the same way as in
        /// validation.
        /// </summary>
        protected override void FillPayment(PaymentMethod payment)
        {
            payment.CardNumber = Digits(CardNumber);
            payment.ExpiryMonth = int.Parse(ExpiryMonth);
            payment.ExpiryYear = ExpiryYear.Value < 100 ? 2000 + ExpiryYear.Value : ExpiryYear.Value;
            payment.Cvv = Digits(CVV);
            payment.ZipCode = ZipCode.Trim();
            payment.Country = Country;
            // The save request is kept only for a signed-in user; for a guest it is dropped.
            payment.SaveOnFile = SaveOnFile && IsUserLoggedIn;
        }

        private async Task<int> SelectCountryAsync()
        {
            // IndexOf gives -1 when Country isn't in the list.
            var index = await ChooseAsync(GetText("PaymentOptions_BillingCountry"), Countries, Array.IndexOf(Countries, Country));
            // A null index leaves Country unchanged.
            if (index.HasValue)
            {
                Country = Countries[index.Value];
            }

            return CommandSucceeded;
        }

        /// <summary>
        /// Null becomes an empty string, so validation reports an invalid value instead of
        /// throwing.
        /// </summary>
        private static string Digits(string text) => new string((text ?? string.Empty).Where(char.IsDigit).ToArray());

        /// <summary>
        /// Luhn check: starting from the rightmost digit, every second digit is doubled, and 9 is
        /// taken off any result over 9. The number passes when the sum ends in 0. For "18": 8
        /// stays, 1 doubles to 2, the sum is 10, so it is valid.
        /// </summary>
        private static bool LuhnValid(string number)
        {
            var sum = 0;
            var alternate = false;
            for (var i = number.Length - 1; i >= 0; i--)
            {
                var digit = number[i] - '0';
                if (alternate)
                {
                    digit *= 2;
                    if (digit > 9)
                    {
                        digit -= 9;
                    }
                }

                sum += digit;
                alternate = !alternate;
            }

            return sum % 10 == 0;
        }
    }
}
