/*
 * Loads the restaurant and prefills the signed-in user's e-mail address. On Notify it validates
 * the trimmed address, registers it with the API and raises OnNotifySuccess once the request
 * completes.
 */
using System;
using System.Threading.Tasks;
using AppCore.Domain.Enums;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Behaviors.Interfaces;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// Asks for an e-mail address to be told when a restaurant starts taking online orders.
    /// </summary>
    public class NotifyOrderingAvailableViewModel : ViewModelBase, INotifySuccess
    {
        private long _restaurantId;
        private Restaurant _restaurant;
        private string _emailAddress;

        public NotifyOrderingAvailableViewModel()
        {
            NotifyCommand = CreateCommand(NotifyAsync);
            CloseCommand = CreateSyncCommand(CloseSelf);
        }

        /// <summary>
        /// Raised only after a successful request; an invalid address returns a failure result
        /// instead.
        /// </summary>
        public event EventHandler OnNotifySuccess;
        public Restaurant Restaurant
        {
            get { return _restaurant; }
            private set { SetProperty(ref _restaurant, value); }
        }
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); }
        }
        public IMvxCommand NotifyCommand { get; }
        public IMvxCommand CloseCommand { get; }

        public void Init(long restaurantId) => _restaurantId = restaurantId;

        protected override async Task<bool> LoadAsync()
        {
            // Always fetched from the API; the state manager's restaurant is not consulted here.
            Restaurant = await ApiClient.GetRestaurantAsync(_restaurantId);
            // Null when nobody is signed in, which leaves the field empty.
            EmailAddress = CurrentUser?.EmailAddress;
            return true;
        }

        private async Task<int> NotifyAsync()
        {
            // Surrounding spaces are removed before the address is validated and sent.
            var email = EmailAddress?.Trim();
            if (!IsEmail(email))
            {
                return Fail("Error_InvalidEmail", ErrorCode.InValidated_EMailAddress);
            }

            await ApiClient.NotifyWhenOrderingAvailableAsync(_restaurantId, email);
            OnNotifySuccess?.Invoke(this, EventArgs.Empty);
            return CommandSucceeded;
        }
    }
}
