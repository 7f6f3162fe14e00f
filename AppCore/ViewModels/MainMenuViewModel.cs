/*
 * Side drawer state. The menu is rebuilt from the signed-in user and the configured main items at
 * construction and whenever a CurrentUser state message arrives. Selection goes through the shared
 * OpenMenuItem. Two commands toggle whether the configured version label is shown.
 */
using System.Collections.Generic;
using System.Linq;
using AppCore.Configuration;
using AppCore.Messaging.Messages;
using AppCore.ViewModels.User;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels
{
    /// <summary>
    /// The drawer: the user's entry (sign in, or the account menu), the configured main menu, and the version info.
    /// </summary>
    public class MainMenuViewModel : MenuViewModelBase
    {
        private IList<IMenuItem> _menuItems;
        private bool _showsVersionInfo;

        public MainMenuViewModel()
        {
            MenuItemSelectedCommand = CreateSyncCommand<IMenuItem>(OpenMenuItem);
            // These two commands only toggle ShowsVersionInfo; VersionInfo itself comes from
            // configuration.
            ShowVersionInfoCommand = CreateSyncCommand(() => ShowsVersionInfo = true);
            HideVersionInfoCommand = CreateSyncCommand(() => ShowsVersionInfo = false);
            Subscribe<StateChangedMessage>(OnStateChanged);
            BuildMenu();
        }

        public IList<IMenuItem> MenuItems
        {
            get { return _menuItems; }
            private set { SetProperty(ref _menuItems, value); }
        }
        public bool ShowsVersionInfo
        {
            get { return _showsVersionInfo; }
            private set { SetProperty(ref _showsVersionInfo, value); }
        }
        public string VersionInfo => Configuration?.VersionLabel;
        public IMvxCommand MenuItemSelectedCommand { get; }
        public IMvxCommand ShowVersionInfoCommand { get; }
        public IMvxCommand HideVersionInfoCommand { get; }

        private void BuildMenu()
        {
            var items = new List<IMenuItem>();
            // The first entry is always the user's: sign-in when nobody is signed in, or an
            // account entry that passes the first name to GetText and opens UserMenuViewModel.
            var user = CurrentUser;
            if (user == null)
            {
                items.Add(new StandardMenuItem(GetText("MainMenu_SignIn"), "menu_user.png", typeof(LoginViewModel)));
            }
            else
            {
                items.Add(new StandardMenuItem(GetText("MainMenu_Account", user.FirstName), "menu_user.png", typeof(UserMenuViewModel)));
            }

            // Configured items follow the user entry; without configuration the drawer holds only
            // that entry.
            items.AddRange(Configuration?.MainMenuItems ?? Enumerable.Empty<IMenuItem>());
            MenuItems = items;
        }

        private void OnStateChanged(StateChangedMessage message)
        {
            // Only a user change matters here: it refreshes the CurrentUser binding and swaps the
            // first entry between sign-in and account.
            if (message.PropertyName == nameof(Services.IStateManager.CurrentUser))
            {
                RaisePropertyChanged(nameof(CurrentUser));
                BuildMenu();
            }
        }
    }
}
