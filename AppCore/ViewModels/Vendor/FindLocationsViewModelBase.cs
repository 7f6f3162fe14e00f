/*
 * Searches for restaurants near a point, taken either from a geocoded address or from the device's
 * location. It exposes them sorted by distance, plus a filtered subset. The filter is the shared
 * LocationFilter: every search pushes its results into it, and its Changed event rebuilds
 * FilteredRestaurants, so edits made on the filter screen reach this screen too. Loading starts a
 * background search near any known location without waiting for it. Selecting a result moves the
 * basket, starts an order, opens the menu or offers a notification, depending on availability and
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Services;
using AppCore.ViewModels.Adapters;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Location;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// Finding restaurants by address or by the device's location, as a list or a map, filtered.
    /// </summary>
    public abstract class FindLocationsViewModelBase : ViewModelBase
    {
        private string _address;
        private LocationViewType _locationViewType = LocationViewType.List;
        private bool _isSearchingByLocation;
        /// <summary>
        /// Stays false until a search has returned, so HasNoResults does not show before any
        /// search.
        /// </summary>
        private bool _hasSearched;
        private IList<BindableRestaurant> _restaurants = new List<BindableRestaurant>();
        /// <summary>
        /// Written only by OnFilterChanged; it holds the part of Restaurants that matches the
        /// filter.
        /// </summary>
        private IList<BindableRestaurant> _filteredRestaurants = new List<BindableRestaurant>();
        private readonly LocationFilter _filter;

        protected FindLocationsViewModelBase()
        {
            _filter = LocationFilter.Current;
            // The handler is removed in Dispose. The filter outlives this view model, and its
            // event would otherwise keep this view model referenced and updating.
            _filter.Changed += OnFilterChanged;

            SetLocationViewTypeCommand = CreateSyncCommand<LocationViewType>(type => LocationViewType = type);
            SearchByAddressCommand = CreateCommand(SearchByAddressAsync);
            SearchByLocationCommand = CreateCommand(SearchByLocationAsync);
            SelectRestaurantCommand = CreateCommand<BindableRestaurant>(SelectRestaurantAsync);
            ShowRestaurantInfoCommand = CreateSyncCommand<BindableRestaurant>(ShowRestaurantInfo);
            FilterResultsCommand = CreateSyncCommand(() => ShowViewModel<LocationFilterViewModel>());
        }

        public OrderMode Mode { get; protected set; } = OrderMode.Carryout;
        public bool IsTransferringBasket { get; protected set; }
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        public LocationViewType LocationViewType
        {
            get { return _locationViewType; }
            private set
            {
                if (SetProperty(ref _locationViewType, value))
                {
                    RaisePropertiesChanged(nameof(IsListVisible), nameof(IsMapVisible));
                }
            }
        }

        public bool IsListVisible => LocationViewType == LocationViewType.List;
        public bool IsMapVisible => LocationViewType == LocationViewType.Map;
        public bool IsSearchingByLocation
        {
            get { return _isSearchingByLocation; }
            private set { SetProperty(ref _isSearchingByLocation, value); }
        }
        public IList<BindableRestaurant> Restaurants
        {
            get { return _restaurants; }
            private set { SetProperty(ref _restaurants, value); }
        }

        public IList<BindableRestaurant> FilteredRestaurants
        {
            get { return _filteredRestaurants; }
            private set
            {
                if (SetProperty(ref _filteredRestaurants, value))
                {
                    RaisePropertyChanged(nameof(HasNoResults));
                }
            }
        }

        public bool HasNoResults => _hasSearched && FilteredRestaurants.Count == 0;
        public IList<FilterOption> FilterOptions => _filter.Options;
        public bool IsFilterable => _filter.Options.Count > 0;
        public bool IsFilterActive => _filter.IsActive;
        public IMvxCommand SetLocationViewTypeCommand { get; }
        public IMvxCommand SearchByAddressCommand { get; }
        public IMvxCommand SearchByLocationCommand { get; }
        public IMvxCommand SelectRestaurantCommand { get; }
        public IMvxCommand ShowRestaurantInfoCommand { get; }
        public IMvxCommand FilterResultsCommand { get; }

        protected override Task<bool> LoadAsync()
        {
            var location = CurrentLocation();
            if (location != null)
            {
                // The search is started but not awaited, so LoadAsync returns true at once and the
                // results appear when the search ends. With no known location, nothing is
                // searched.
                _ = RunSafeAsync(async () => { await SearchNearAsync(location.Latitude, location.Longitude); return CommandSucceeded; });
            }

            return Task.FromResult(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _filter.Changed -= OnFilterChanged;
            }

            base.Dispose(disposing);
        }

        private async Task<int> SearchByAddressAsync()
        {
            // Whitespace-only input counts as empty and does nothing.
            var address = Address?.Trim();
            if (string.IsNullOrEmpty(address))
            {
                return CommandSucceeded;
            }

            var geocoder = TryResolve<IGeocoder>();
            // With no geocoder registered, or no match for the address, an empty result is shown
            // so the no-results state appears; only the first match is used.
            var found = geocoder == null ? null : await geocoder.GeocodeAddress(address);
            var coordinates = found?.FirstOrDefault();
            if (coordinates == null)
            {
                ShowResults(new List<Restaurant>());
                return CommandSucceeded;
            }

            await SearchNearAsync(coordinates.Latitude, coordinates.Longitude);
            return CommandSucceeded;
        }

        private async Task<int> SearchByLocationAsync()
        {
            // Reset in finally, so the flag clears even when the search throws.
            IsSearchingByLocation = true;
            try
            {
                // Refused, the location is not used: the search answers as with none.
                var permission = TryResolve<ILocationPermission>();
                var location = permission != null && await permission.IsGrantedAsync(true) ? CurrentLocation() : null;
                if (location == null)
                {
                    // A missing permission service, or no known location, also ends here with the
                    // failure result.
                    return Fail("FindLocations_NoLocation", CommandFailed);
                }

                await SearchNearAsync(location.Latitude, location.Longitude);
                return CommandSucceeded;
            }
            finally
            {
                IsSearchingByLocation = false;
            }
        }

        private MvxCoordinates CurrentLocation()
        {
            var watcher = TryResolve<IMvxLocationWatcher>();
            // Prefers the live position, then the state manager's last known one, then the
            // watcher's last seen one; null only when all three are unavailable.
            return watcher?.CurrentLocation?.Coordinates
                ?? StateManager?.LastKnownLocation
                ?? watcher?.LastSeenLocation?.Coordinates;
        }

        private async Task SearchNearAsync(double latitude, double longitude)
        {
            var restaurants = await ApiClient.GetRestaurantsNearAsync(latitude, longitude);
            ShowResults(restaurants ?? new List<Restaurant>());
        }

        private void ShowResults(IList<Restaurant> restaurants)
        {
            _hasSearched = true;
            // Nearest first by Distance. Restaurants must be assigned before the filter is
            // updated, because SetRestaurants raises Changed and OnFilterChanged filters this
            // list.
            Restaurants = restaurants.OrderBy(r => r.Distance).Select(ToBindable).ToList();
            _filter.SetRestaurants(restaurants);
        }

        private BindableRestaurant ToBindable(Restaurant restaurant)
        {
            var bindable = new BindableRestaurant(restaurant);
            // The info command goes through ShowRestaurantInfoCommand, so list items and the
            // screen open the info view the same way.
            bindable.InfoCommand = new MvxCommand(() => ShowRestaurantInfoCommand.Execute(bindable));
            return bindable;
        }

        private void OnFilterChanged(object sender, EventArgs e)
        {
            // Recomputes the filtered list and the filter-dependent flags on each filter change,
            // whether it comes from a new search, a toggle or a reset.
            FilteredRestaurants = Restaurants.Where(r => _filter.Matches(r.Restaurant)).ToList();
            RaisePropertiesChanged(nameof(HasNoResults), nameof(IsFilterable), nameof(IsFilterActive),
                nameof(FilterOptions));
        }

        private async Task<int> SelectRestaurantAsync(BindableRestaurant restaurant)
        {
            if (restaurant == null)
            {
                return CommandSucceeded;
            }

            // The command's result is this index in the filtered list, or -1 if the restaurant is
            // not in it; a null restaurant returns CommandSucceeded instead.
            var index = FilteredRestaurants.IndexOf(restaurant);
            foreach (var item in FilteredRestaurants)
            {
                item.IsSelected = item == restaurant;
            }

            var basket = StateManager?.CurrentBasket;
            // A transfer needs transfer mode, a current basket, an available restaurant and a
            // restaurant other than the basket's. StateManager cannot be null when the basket is
            // not.
            if (IsTransferringBasket && basket != null && restaurant.IsAvailable && basket.RestaurantId != restaurant.Id)
            {
                var transferred = await ApiClient.TransferBasketAsync(basket.Id, restaurant.Id);
                StateManager.CurrentRestaurant = restaurant.Restaurant;
                // The cached menu belongs to the old restaurant, so it is cleared for the new menu
                // to be fetched.
                StateManager.CurrentMenu = null;
                StateManager.CurrentBasket = transferred;
                NavigateBackTo<BasketViewModel>();
                return index;
            }

            // Remaining cases: available and not transferring starts an order in Mode; available
            // while transferring (no basket, or the same restaurant) opens the menu; unavailable
            // offers a notification.
            if (restaurant.IsAvailable && !IsTransferringBasket)
            {
                ShowViewModel<OrderSetupViewModel>(new { restaurantId = restaurant.Id, mode = Mode });
            }
            else if (restaurant.IsAvailable)
            {
                ShowViewModel<VendorMenuViewModel>(new { restaurantId = restaurant.Id });
            }
            else
            {
                ShowViewModel<NotifyOrderingAvailableViewModel>(new { restaurantId = restaurant.Id });
            }

            return index;
        }

        private void ShowRestaurantInfo(BindableRestaurant restaurant)
        {
            if (restaurant != null)
            {
                ShowViewModel<VendorInfoViewModel>(new { restaurantId = restaurant.Id });
            }
        }
    }
}
