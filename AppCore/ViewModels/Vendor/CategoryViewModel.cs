/*
 * Shows one category of a restaurant's menu and the disclaimers that apply to its products. Init
 * must supply the restaurant and category ids before loading. The menu comes from the state
 * manager's cache when it belongs to that restaurant; otherwise it is fetched and cached. Choosing
 * a product opens the product editor for it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// A category's products, with the menu's legend and disclaimers.
    /// </summary>
    public class CategoryViewModel : ViewModelBase
    {
        private long _restaurantId;
        private long _categoryId;
        private Category _category;
        /// <summary>
        /// Starts empty rather than null, so bindings see an empty list before loading.
        /// </summary>
        private IReadOnlyList<MenuItemLabelDisclaimer> _disclaimers = new List<MenuItemLabelDisclaimer>();

        public CategoryViewModel() => SelectProductCommand = CreateSyncCommand<Product>(SelectProduct);

        public Category Category
        {
            get { return _category; }
            private set { SetProperty(ref _category, value); }
        }
        public IReadOnlyList<MenuItemLabelDisclaimer> Disclaimers
        {
            get { return _disclaimers; }
            private set { SetProperty(ref _disclaimers, value); }
        }
        public bool HasDisclaimers => Disclaimers != null && Disclaimers.Any();
        public IMvxCommand SelectProductCommand { get; }

        public void Init(long restaurantId, long categoryId)
        {
            _restaurantId = restaurantId;
            _categoryId = categoryId;
        }

        protected override async Task<bool> LoadAsync()
        {
            var menu = StateManager?.CurrentMenu;
            // The cached menu is reused only for the same restaurant; a fetched menu replaces it
            // for other screens that read it.
            if (menu == null || menu.RestaurantId != _restaurantId)
            {
                menu = await ApiClient.GetMenuAsync(_restaurantId);
                if (StateManager != null)
                {
                    StateManager.CurrentMenu = menu;
                }
            }

            // A category id that is not in the menu makes the load fail.
            Category = menu.Categories.FirstOrDefault(c => c.Id == _categoryId);
            if (Category == null)
            {
                return false;
            }

            // Collects every label code used by this category's products, treating a product with
            // no labels as having none. For example, products labelled A and B, and B and C, give
            // the set A, B, C, so only disclaimers with those codes are kept.
            var codes = new HashSet<string>(Category.Products.SelectMany(p => p.MenuItemLabels ?? new List<MenuItemLabel>()).Select(l => l.Code));
            Disclaimers = (menu.Disclaimers ?? new List<MenuItemLabelDisclaimer>()).Where(d => codes.Contains(d.Code)).ToList();
            // HasDisclaimers is computed, so it has to be raised by hand after Disclaimers
            // changes.
            RaisePropertyChanged(nameof(HasDisclaimers));
            return true;
        }

        private void SelectProduct(Product product)
        {
            if (product != null)
            {
                // A null product is ignored.
                ShowViewModel<EditBasketProductViewModel>(new { restaurantId = _restaurantId, productId = product.Id });
            }
        }
    }
}
