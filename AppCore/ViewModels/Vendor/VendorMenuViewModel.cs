/*
 * Loads the restaurant and its menu for the id given to Init and stores both as the state
 * manager's current restaurant and menu. It then exposes the menu's categories. The basket is
 * exposed only when it belongs to this restaurant. Its total without tip is recomputed after
 * loading and whenever a StateChangedMessage names CurrentBasket. Picking a category opens that
 * category's page, and the basket command opens the basket.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using AppCore.Configuration;
using AppCore.Messaging.Messages;
using AppCore.Services;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// A restaurant's menu: its categories, its message, and the way to the basket.
    /// </summary>
    public class VendorMenuViewModel : ViewModelBase
    {
        private long _restaurantId;
        private Restaurant _restaurant;
        private IList<Category> _categories = new List<Category>();

        public VendorMenuViewModel()
        {
            SelectCategoryCommand = CreateSyncCommand<Category>(SelectCategory);
            ReviewBasketCommand = CreateSyncCommand(() => ShowViewModel<BasketViewModel>());
            Subscribe<StateChangedMessage>(OnStateChanged);
        }

        public Restaurant Restaurant
        {
            get { return _restaurant; }
            private set { SetProperty(ref _restaurant, value); }
        }
        public IList<Category> Categories
        {
            get { return _categories; }
            private set { SetProperty(ref _categories, value); }
        }

        /// <summary>
        /// "tile" or "tiles" in any letter case gives Tile. Any other value, a null style or a null
        /// configuration gives List.
        /// </summary>
        public DisplayStyle CategoryDisplayStyle =>
            string.Equals(Configuration?.DisplayGroupStyle, "tile", StringComparison.OrdinalIgnoreCase)
            || string.Equals(Configuration?.DisplayGroupStyle, "tiles", StringComparison.OrdinalIgnoreCase)
                ? DisplayStyle.Tile
                : DisplayStyle.List;

        public Basket CurrentBasket
        {
            get
            {
                var basket = StateManager?.CurrentBasket;
                // A basket from another restaurant is hidden. For example, a basket for restaurant
                // 7 shows as null on restaurant 9's menu.
                return basket != null && basket.RestaurantId == _restaurantId ? basket : null;
            }
        }

        /// <summary>
        /// For example, a Total of 25.40 and a Tip of 3.00 give "$22.40". The en-US culture keeps
        /// the dollar format whatever the device culture. With no matching basket the result is an
        /// empty string.
        /// </summary>
        public string TiplessTotal => CurrentBasket == null
            ? string.Empty
            : (CurrentBasket.Total - CurrentBasket.Tip).ToString("C", CultureInfo.GetCultureInfo("en-US"));

        public IMvxCommand SelectCategoryCommand { get; }
        public IMvxCommand ReviewBasketCommand { get; }

        public void Init(long restaurantId) => _restaurantId = restaurantId;

        protected override async Task<bool> LoadAsync()
        {
            // The two calls run one after the other. If either throws, nothing is stored in the
            // state manager or in this view model.
            var restaurant = await ApiClient.GetRestaurantAsync(_restaurantId);
            var menu = await ApiClient.GetMenuAsync(_restaurantId);
            if (StateManager != null)
            {
                StateManager.CurrentRestaurant = restaurant;
                StateManager.CurrentMenu = menu;
            }

            Restaurant = restaurant;
            Categories = menu.Categories;
            // The basket may already exist before loading, and its two properties are computed, so
            // they are raised here to refresh the view.
            RaiseBasketChanged();
            return true;
        }

        private void SelectCategory(Category category)
        {
            // A null category, such as from an empty selection, is ignored.
            if (category != null)
            {
                ShowViewModel<CategoryViewModel>(new { restaurantId = _restaurantId, categoryId = category.Id });
            }
        }

        private void OnStateChanged(StateChangedMessage message)
        {
            if (message.PropertyName == nameof(IStateManager.CurrentBasket))
            {
                RaiseBasketChanged();
            }
        }

        private void RaiseBasketChanged()
        {
            RaisePropertiesChanged(nameof(CurrentBasket), nameof(TiplessTotal));
        }
    }
}
