/*
 * Gives the map the restaurant for the id passed to Init. It reuses the state manager's current
 * restaurant when the ids match, and otherwise fetches it from the API.
 */
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// A restaurant on the map; the view starts the maps app for directions.
    /// </summary>
    public class VendorLocationViewModel : ViewModelBase
    {
        private long _restaurantId;
        private Restaurant _restaurant;
        public Restaurant Restaurant
        {
            get { return _restaurant; }
            private set { SetProperty(ref _restaurant, value); }
        }

        public void Init(long restaurantId) => _restaurantId = restaurantId;

        protected override async Task<bool> LoadAsync()
        {
            // StateManager may be null, and then the restaurant is always fetched.
            var current = StateManager?.CurrentRestaurant;
            Restaurant = current != null && current.Id == _restaurantId
                ? current
                : await ApiClient.GetRestaurantAsync(_restaurantId);
            return true;
        }
    }
}
