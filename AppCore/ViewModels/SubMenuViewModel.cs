/*
 * Sub-menu screen state. Init receives a title, loading looks that title up in the configured
 * menus to fill MenuItems, and a selection opens through the shared OpenMenuItem.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AppCore.Configuration;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels
{
    /// <summary>
    /// The items of one sub-menu of the configuration ("Privacy &amp; Agreements").
    /// </summary>
    public class SubMenuViewModel : MenuViewModelBase
    {
        private string _title;
        private IList<IMenuItem> _menuItems = new List<IMenuItem>();

        public SubMenuViewModel() => MenuItemSelectedCommand = CreateSyncCommand<IMenuItem>(OpenMenuItem);

        public string Title
        {
            get { return _title; }
            private set { SetProperty(ref _title, value); }
        }
        public IList<IMenuItem> MenuItems
        {
            get { return _menuItems; }
            private set { SetProperty(ref _menuItems, value); }
        }
        public IMvxCommand MenuItemSelectedCommand { get; }

        public void Init(string title) => Title = title;

        protected override Task<bool> LoadAsync()
        {
            // An unknown title makes the load fail, and MenuItems keeps its initial empty list.
            var subMenu = FindSubMenu(Title);
            if (subMenu == null)
            {
                return Task.FromResult(false);
            }

            // A sub-menu with null Items shows as empty rather than failing.
            MenuItems = subMenu.Items ?? new List<IMenuItem>();
            return Task.FromResult(true);
        }
    }
}
