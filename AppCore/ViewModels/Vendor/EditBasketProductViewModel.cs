/*
 * Drives the product editor in two modes. For a product, loading resolves the restaurant and menu,
 * reusing cached ones for the same restaurant. It wraps the product's option groups and preselects
 * either an existing basket item's choices or the menu defaults. Continue then adds to or updates
 * the basket through the API and stores the returned basket. For an option with nested choices,
 * another instance of this class is opened with a key into a static table that holds the option.
 * That instance edits the option's groups in place and, on Done, publishes a message so the other
 * open editors refresh their cost.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Messaging.Messages;
using AppCore.ViewModels.Adapters;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>Configures a product (or a chosen option's nested choices): option groups, quantity and special instructions;
    /// adds the product to the basket or saves the changes of a basket item.</summary>
    public class EditBasketProductViewModel : ViewModelBase
    {
        /// <summary>
        /// Hands an option object from a parent editor to the child editor it opens. The parent
        /// stores the option under a new GUID key passed as a navigation parameter, the child reads
        /// it in LoadAsync and removes it in Dispose. Being static, the table is shared by all
        /// instances.
        /// </summary>
        private static readonly ConcurrentDictionary<string, MenuOption> OptionsInEdit = new ConcurrentDictionary<string, MenuOption>();
        private long _restaurantId;
        private long _productId;
        /// <summary>
        /// Nonzero when an existing basket item is being edited; zero means a new product.
        /// </summary>
        private long _basketProductId;
        private string _optionKey;
        private bool _closeAfterAdd;
        private MenuOption _editedOption;
        /// <summary>
        /// Basket created by this instance. It is reused on later adds when there is no current
        /// basket for this restaurant, so a second add does not create another basket.
        /// </summary>
        private string _createdBasketId;
        private Product _product;
        private Restaurant _restaurant;
        private IList<IMenuOptionGroup> _optionGroups = new List<IMenuOptionGroup>();
        private int _quantity = 1;
        private string _specialInstructions;

        public EditBasketProductViewModel()
        {
            ToggleOptionCommand = CreateSyncCommand<IMenuOption>(ToggleOption);
            EditOptionCommand = CreateSyncCommand<IMenuOption>(EditOption);
            ContinueCommand = CreateCommand(ContinueAsync);
            RemoveProductCommand = CreateCommand(RemoveProductAsync);
            Subscribe<SelectedSubOptionsChangedMessage>(OnSubOptionsChanged);
        }

        public Product Product
        {
            get { return _product; }
            private set { SetProperty(ref _product, value); }
        }
        public Restaurant Restaurant
        {
            get { return _restaurant; }
            private set { SetProperty(ref _restaurant, value); }
        }
        public IList<IMenuOptionGroup> OptionGroups
        {
            get { return _optionGroups; }
            private set { SetProperty(ref _optionGroups, value); }
        }
        public bool IsEditing => _basketProductId != 0;
        public bool IsEditingOption => _editedOption != null;

        public int Quantity
        {
            get { return _quantity; }
            set
            {
                if (SetProperty(ref _quantity, value))
                {
                    RaiseCostChanged();
                }
            }
        }

        public string SpecialInstructions
        {
            get { return _specialInstructions; }
            set { SetProperty(ref _specialInstructions, value); }
        }
        public int? SpecialInstructionsMaxLength => Restaurant?.SpecialInstructionsMaxLength;
        public string Description => IsEditingOption ? null : Product?.Description;
        public string ImageUrl => Product?.ImageName;

        /// <summary>
        /// No base calories gives null. A distinct maximum gives a range, e.g. base 200 and max 450
        /// give "200-450 Cal"; a missing maximum or one equal to the base gives "200 Cal".
        /// </summary>
        public string Calories => Product?.BaseCalories == null
            ? null
            : Product.MaxCalories.HasValue && Product.MaxCalories != Product.BaseCalories
                ? Product.BaseCalories + "-" + Product.MaxCalories + " Cal"
                : Product.BaseCalories + " Cal";

        public decimal TotalCost
        {
            get
            {
                if (Product == null)
                {
                    return 0m;
                }

                // Sums the cost of the selected options across all groups. For example, product
                // cost 5.00, selected options 0.50 and 1.00 and quantity 2 give (5.00 + 1.50) × 2
                // = 13.00. When an option is being edited, only the option sum (1.50) is returned.
                var options = OptionGroups.OfType<MenuOptionGroup>().SelectMany(g => g.SelectedOptions()).Sum(o => o.Cost);
                return IsEditingOption ? options : (Product.Cost + options) * Quantity;
            }
        }

        public string ContinueText => GetText(IsEditingOption ? "EditBasketProduct_Done" : IsEditing ? "EditBasketProduct_Save" : "EditBasketProduct_AddToBasket");
        /// <summary>
        /// Always formatted as US currency whatever the device culture, e.g. 13 becomes "$13.00".
        /// </summary>
        public string TotalCostText => TotalCost.ToString("C", CultureInfo.GetCultureInfo("en-US"));

        public IMvxCommand ToggleOptionCommand { get; }
        public IMvxCommand EditOptionCommand { get; }
        public IMvxCommand ContinueCommand { get; }
        public IMvxCommand RemoveProductCommand { get; }

        /// <summary>
        /// Only stores the navigation parameters: a nonempty optionKey switches LoadAsync to option
        /// mode, and a nonzero basketProductId to edit mode.
        /// </summary>
        public void Init(long restaurantId, long productId, long basketProductId = 0, string optionKey = null, bool closeAfterAdd = false)
        {
            _closeAfterAdd = closeAfterAdd;
            _restaurantId = restaurantId;
            _productId = productId;
            _basketProductId = basketProductId;
            _optionKey = optionKey;
        }

        protected override async Task<bool> LoadAsync()
        {
            if (!string.IsNullOrEmpty(_optionKey))
            {
                // A key not found in the shared table fails the load.
                if (!OptionsInEdit.TryGetValue(_optionKey, out _editedOption))
                {
                    return false;
                }

                Restaurant = StateManager?.CurrentRestaurant;
                // Product here carries only the parent product's id and the option's name. The
                // option's own groups are bound directly, so selections made on this screen change
                // the parent's option object.
                Product = new Product { Id = _productId, Name = _editedOption.Name };
                OptionGroups = _editedOption.OptionGroups;
                RaiseAll();
                return true;
            }

            var restaurant = StateManager?.CurrentRestaurant;
            // The state manager's restaurant is reused only if its id matches; a fetched
            // restaurant is not written back, unlike the menu below.
            if (restaurant == null || restaurant.Id != _restaurantId)
            {
                restaurant = await ApiClient.GetRestaurantAsync(_restaurantId);
            }

            var menu = StateManager?.CurrentMenu;
            if (menu == null || menu.RestaurantId != _restaurantId)
            {
                menu = await ApiClient.GetMenuAsync(_restaurantId);
                if (StateManager != null)
                {
                    StateManager.CurrentMenu = menu;
                }
            }

            // Products are searched across all categories; the first with the id wins, and no
            // match fails the load.
            var product = menu.Categories.SelectMany(c => c.Products).FirstOrDefault(p => p.Id == _productId);
            if (product == null)
            {
                return false;
            }

            Restaurant = restaurant;
            Product = product;
            var groups = product.OptionGroups.Select(g => new MenuOptionGroup(g)).ToList();
            // Edit mode with no current basket, or with an item id no longer in it, falls through
            // to the defaults branch.
            var basketProduct = IsEditing
                ? StateManager?.CurrentBasket?.Products.FirstOrDefault(p => p.Id == _basketProductId)
                : null;

            if (basketProduct != null)
            {
                foreach (var choice in basketProduct.Choices)
                {
                    // Each saved choice is marked in the first group whose FindOption returns it;
                    // choices that match no option are skipped.
                    var option = groups.Select(g => g.FindOption(choice.OptionId)).FirstOrDefault(o => o != null);
                    if (option != null)
                    {
                        option.IsSelected = true;
                    }
                }

                // The backing fields are set directly; RaiseAll below notifies these properties
                // together.
                _quantity = basketProduct.Quantity;
                _specialInstructions = basketProduct.SpecialInstructions;
            }
            else
            {
                SelectDefaults(groups);
                // At least one, e.g. a minimum of 0 gives 1 and a minimum of 3 gives 3.
                _quantity = Math.Max(1, product.MinimumQuantity);
            }

            OptionGroups = groups.Cast<IMenuOptionGroup>().ToList();
            RaiseAll();
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // Only child editors own a table entry, so only they remove one.
            if (disposing && _optionKey != null)
            {
                OptionsInEdit.TryRemove(_optionKey, out _);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Selects exactly the default choices. It recurses into each option's nested groups, so
        /// nested defaults are set too, whether or not the parent option ends up selected.
        /// </summary>
        private static void SelectDefaults(IEnumerable<MenuOptionGroup> groups)
        {
            foreach (var group in groups)
            {
                foreach (var option in group.Options.OfType<MenuOption>())
                {
                    option.IsSelected = option.IsDefaultChoice;
                    SelectDefaults(option.OptionGroups.OfType<MenuOptionGroup>());
                }
            }
        }

        private void ToggleOption(IMenuOption menuOption)
        {
            if (!(menuOption is MenuOption option) || option.Group == null)
            {
                return;
            }

            option.Group.Toggle(option);
            RaiseCostChanged();

            // Selecting an option that has nested choices opens a child editor for it at once;
            // deselecting does not.
            if (option.IsSelected && option.HasSubOptions)
            {
                EditOption(option);
            }
        }

        private void EditOption(IMenuOption menuOption)
        {
            if (!(menuOption is MenuOption option) || !option.HasSubOptions)
            {
                return;
            }

            // A fresh key for each opening keeps children opened for different options apart in
            // the shared table.
            var key = Guid.NewGuid().ToString("N");
            OptionsInEdit[key] = option;
            ShowViewModel<EditBasketProductViewModel>(new { restaurantId = _restaurantId, productId = _productId, optionKey = key });
        }

        private void OnSubOptionsChanged(SelectedSubOptionsChangedMessage message)
        {
            // The child that published also receives its own message and ignores it; every other
            // open editor refreshes the option and its cost.
            if (message.Sender == this)
            {
                return;
            }

            (message.Option as MenuOption)?.NotifySubOptionsChanged();
            RaiseCostChanged();
        }

        private async Task<int> ContinueAsync()
        {
            if (IsEditingOption)
            {
                // The selections already live in the shared option object; the message only tells
                // the parent to refresh, then this child closes.
                Publish(new SelectedSubOptionsChangedMessage(this, _editedOption));
                CloseSelf();
                return CommandSucceeded;
            }

            // A quantity of zero or less means removal, which for a new product just closes the
            // editor.
            if (Quantity <= 0)
            {
                return await RemoveProductAsync();
            }

            var request = new BasketProductRequest
            {
                ProductId = _productId,
                Quantity = Quantity,
                SpecialInstructions = SpecialInstructions,
                Choices = OptionGroups.OfType<MenuOptionGroup>()
                    .SelectMany(g => g.SelectedOptions())
                    .Select(o => new BasketChoiceRequest { OptionId = o.Id, Quantity = 1 })
                    .ToList()
            };

            Basket basket;
            var current = StateManager?.CurrentBasket;
            // Updating needs a current basket; without one, an edit is sent as a new add.
            if (IsEditing && current != null)
            {
                basket = await ApiClient.UpdateProductAsync(current.Id, _basketProductId, request);
            }
            else
            {
                // The current basket is used only if it belongs to this restaurant. Otherwise the
                // basket created earlier by this instance is used, and failing that a new one is
                // created.
                var basketId = current != null && current.RestaurantId == _restaurantId ? current.Id : _createdBasketId;
                if (basketId == null)
                {
                    var created = await ApiClient.CreateBasketAsync(_restaurantId);
                    _createdBasketId = created.Id;
                    basketId = created.Id;
                }

                basket = await ApiClient.AddProductAsync(basketId, request);
                AnalyticsEngine?.LogAddItemToBasket(basket, _productId);
            }

            if (StateManager != null)
            {
                StateManager.CurrentBasket = basket;
            }

            // Edits, and callers that asked for closeAfterAdd, just close; otherwise a new add
            // returns to the vendor menu.
            if (IsEditing || _closeAfterAdd)
            {
                CloseSelf();
            }
            else
            {
                NavigateBackTo<VendorMenuViewModel>();
            }

            return CommandSucceeded;
        }

        private async Task<int> RemoveProductAsync()
        {
            var current = StateManager?.CurrentBasket;
            // The server is called only for an existing basket item outside option mode.
            // StateManager cannot be null here, because current was read from it.
            if (IsEditing && !IsEditingOption && current != null)
            {
                var basket = await ApiClient.RemoveProductAsync(current.Id, _basketProductId);
                StateManager.CurrentBasket = basket;
            }

            CloseSelf();
            return CommandSucceeded;
        }

        private void RaiseCostChanged()
        {
            RaisePropertiesChanged(nameof(TotalCost), nameof(TotalCostText));
        }

        /// <summary>
        /// Needed after loading, because Quantity and SpecialInstructions were set through their
        /// fields without notification.
        /// </summary>
        private void RaiseAll()
        {
            RaisePropertiesChanged(nameof(ContinueText), nameof(IsEditing), nameof(IsEditingOption), nameof(Quantity),
                nameof(SpecialInstructions), nameof(SpecialInstructionsMaxLength), nameof(Description), nameof(ImageUrl),
                nameof(Calories));
            RaiseCostChanged();
        }
    }
}
