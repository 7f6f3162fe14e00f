/*
 * Navigation shared by the home menu, the drawer and sub-menus. OpenMenuItem maps each menu item
 * type to the screen it opens, with its navigation parameters. Items it cannot map are raised
 * through the UnhandledMenuItem event. FindSubMenu searches the configured main and home menus,
 * including nested sub-menus, for a sub-menu by title, which is how SubMenuViewModel gets back its
 * items from only a title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.Configuration;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Generic;
using AppCore.ViewModels.User;
using AppCore.ViewModels.Vendor;

namespace AppCore.ViewModels
{
    /// <summary>
    /// Shared by the home menu, the drawer and sub-menus: opens the screen a menu item stands for.
    /// </summary>
    public abstract class MenuViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Raised for any item no case opens, including a StandardMenuItem whose ViewModelType is
        /// null.
        /// </summary>
        public event EventHandler<IMenuItem> UnhandledMenuItem;

        protected void OpenMenuItem(IMenuItem item)
        {
            // Cases are tested top to bottom, so if any item type here derives from
            // StandardMenuItem, its case must stay above the StandardMenuItem case.
            switch (item)
            {
                case null:
                    return;
                case StartOrderMenuItem startOrder:
                    ShowViewModel<FindLocationsViewModel>(new { mode = startOrder.Mode });
                    return;
                case RecentOrdersMenuItem _:
                    ShowViewModel<RecentOrdersViewModel>();
                    return;
                case ViewMostRecentGuestOrderMenuItem _:
                    // Passes the stored guest order id as is, which may be null.
                    ShowViewModel<OrderDetailsViewModel>(new { orderId = StateManager?.LastGuestOrderId });
                    return;
                case FavoritesMenuItem _:
                    ShowViewModel<FavoritesViewModel>();
                    return;
                case SubMenuItem subMenu:
                    // Only the title travels; SubMenuViewModel finds the items again through
                    // FindSubMenu.
                    ShowViewModel<SubMenuViewModel>(new { title = subMenu.Title });
                    return;
                case WebViewMenuItem web:
                    ShowViewModel<WebViewModel>(new { url = web.Url, title = web.Title });
                    return;
                case StandardMenuItem standard when standard.ViewModelType != null:
                    ShowViewModel(standard.ViewModelType);
                    return;
                default:
                    UnhandledMenuItem?.Invoke(this, item);
                    return;
            }
        }

        protected SubMenuItem FindSubMenu(string title)
        {
            // Main menu items are searched before home items, so when titles repeat the main
            // menu's sub-menu wins.
            var roots = (Configuration?.MainMenuItems ?? Enumerable.Empty<IMenuItem>())
                .Concat(Configuration?.HomeMenuItems ?? Enumerable.Empty<IMenuItem>());
            return FindSubMenu(roots, title);
        }

        /// <summary>
        /// Depth-first search: a sub-menu is checked before its children, the first exact,
        /// case-sensitive title match wins, and null Items count as empty.
        /// </summary>
        private static SubMenuItem FindSubMenu(IEnumerable<IMenuItem> items, string title)
        {
            foreach (var subMenu in items.OfType<SubMenuItem>())
            {
                if (subMenu.Title == title)
                {
                    return subMenu;
                }

                var inner = FindSubMenu(subMenu.Items ?? Enumerable.Empty<IMenuItem>(), title);
                if (inner != null)
                {
                    return inner;
                }
            }

            return null;
        }
    }
}
