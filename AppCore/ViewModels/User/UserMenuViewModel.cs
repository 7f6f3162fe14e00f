/*
 * Backs the account menu. Each command opens one account screen, and logout signs out through the
 * state manager before returning home. A subscription to state changes refreshes the bound user
 * name whenever the current user changes, so the menu keeps up with sign-ins and sign-outs made on
 * other screens.
 */
using AppCore.Messaging.Messages;
using AppCore.Services;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The account menu: profile, password, contact preferences, addresses, orders, favourites, offers, and signing out.
    /// </summary>
    public class UserMenuViewModel : ViewModelBase
    {
        public UserMenuViewModel()
        {
            UpdateUserInfoCommand = CreateSyncCommand(() => ShowViewModel<UpdateUserInfoViewModel>());
            UpdatePasswordCommand = CreateSyncCommand(() => ShowViewModel<UpdatePasswordViewModel>());
            ContactOptionsCommand = CreateSyncCommand(() => ShowViewModel<UpdateContactOptionsViewModel>());
            DeliveryAddressesCommand = CreateSyncCommand(() => ShowViewModel<DeliveryAddressesViewModel>());
            RecentOrdersCommand = CreateSyncCommand(() => ShowViewModel<RecentOrdersViewModel>());
            FavoritesCommand = CreateSyncCommand(() => ShowViewModel<FavoritesViewModel>());
            LogoutCommand = CreateSyncCommand(Logout);
            Subscribe<StateChangedMessage>(message =>
            {
                // Only changes of the current user matter here; other state notifications are
                // ignored.
                if (message.PropertyName == nameof(IStateManager.CurrentUser))
                {
                    RaisePropertiesChanged(nameof(CurrentUser), nameof(UserName));
                }
            });
        }

        /// <summary>
        /// Null when nobody is signed in, otherwise the first and last names joined by one space,
        /// e.g. "Ann" and "Lee" give "Ann Lee".
        /// </summary>
        public string UserName => CurrentUser == null ? null : CurrentUser.FirstName + " " + CurrentUser.LastName;
        public string EmailAddress => CurrentUser?.EmailAddress;
        /// <summary>
        /// False when no user is signed in, so the password and profile options stay enabled in
        /// that case.
        /// </summary>
        public bool SupportsOnlyThirdPartyAuthentication => CurrentUser?.IsExternal ?? false;
        public bool CanChangePassword => !SupportsOnlyThirdPartyAuthentication;
        public bool ShouldUpdateUserInfo => !SupportsOnlyThirdPartyAuthentication;
        public IMvxCommand UpdateUserInfoCommand { get; }
        public IMvxCommand UpdatePasswordCommand { get; }
        public IMvxCommand ContactOptionsCommand { get; }
        public IMvxCommand DeliveryAddressesCommand { get; }
        public IMvxCommand RecentOrdersCommand { get; }
        public IMvxCommand FavoritesCommand { get; }
        public IMvxCommand LogoutCommand { get; }

        /// <summary>
        /// No request is made: the load result is simply whether a user is logged in.
        /// </summary>
        protected override System.Threading.Tasks.Task<bool> LoadAsync() => System.Threading.Tasks.Task.FromResult(IsUserLoggedIn);

        private void Logout()
        {
            // Sign-out is skipped when there is no state manager, but the home screen is still
            // shown.
            StateManager?.SignOut();
            ShowHome();
        }
    }
}
