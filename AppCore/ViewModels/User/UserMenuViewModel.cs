using AppCore.Messaging.Messages;
using AppCore.Services;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The account menu: profile, password, contact preferences, addresses, orders, favourites,
    /// offers, and signing out.
    /// </summary>
    public class UserMenuViewModel : ViewModelBase
    {
        public UserMenuViewModel()
        {
            UpdateUserInfoCommand = CreateSyncCommand(() => ShowViewModel<UpdateUserInfoViewModel>());
            UpdatePasswordCommand = CreateSyncCommand(() => ShowViewModel<UpdatePasswordViewModel>());
            ContactOptionsCommand = CreateSyncCommand(() => ShowViewModel<UpdateContactOptionsViewModel>());
            UpdateContactOptionsCommand = ContactOptionsCommand;
            DeliveryAddressesCommand = CreateSyncCommand(() => ShowViewModel<DeliveryAddressesViewModel>());
            RecentOrdersCommand = CreateSyncCommand(() => ShowViewModel<RecentOrdersViewModel>());
            FavoritesCommand = CreateSyncCommand(() => ShowViewModel<FavoritesViewModel>());
            OffersCommand = CreateSyncCommand(() => ShowViewModel<OffersListViewModel>());
            LogoutCommand = CreateSyncCommand(Logout);
            Subscribe<StateChangedMessage>(message =>
            {
                if (message.PropertyName == nameof(IStateManager.CurrentUser))
                {
                    RaisePropertyChanged(nameof(CurrentUser));
                    RaisePropertyChanged(nameof(UserName));
                }
            });
        }

        public string UserName => CurrentUser == null ? null : CurrentUser.FirstName + " " + CurrentUser.LastName;

        public string EmailAddress => CurrentUser?.EmailAddress;

        /// <summary>
        /// A user signed in through an external provider only (no password to change).
        /// </summary>
        public bool SupportsOnlyThirdPartyAuthentication => CurrentUser?.IsExternal ?? false;

        public bool CanChangePassword => !SupportsOnlyThirdPartyAuthentication;

        /// <summary>
        /// The profile row opens the profile editor (users with a password).
        /// </summary>
        public bool ShouldUpdateUserInfo => !SupportsOnlyThirdPartyAuthentication;

        public bool SupportsOffersInbox => Configuration?.SupportsOffersInbox ?? false;

        public IMvxCommand UpdateUserInfoCommand { get; }

        public IMvxCommand UpdatePasswordCommand { get; }

        public IMvxCommand ContactOptionsCommand { get; }

        public IMvxCommand UpdateContactOptionsCommand { get; }

        public IMvxCommand DeliveryAddressesCommand { get; }

        public IMvxCommand RecentOrdersCommand { get; }

        public IMvxCommand FavoritesCommand { get; }

        public IMvxCommand OffersCommand { get; }

        public IMvxCommand LogoutCommand { get; }

        protected override System.Threading.Tasks.Task<bool> LoadAsync()
        {
            return System.Threading.Tasks.Task.FromResult(IsUserLoggedIn);
        }

        private void Logout()
        {
            StateManager?.SignOut();
            ShowHome();
        }
    }
}
