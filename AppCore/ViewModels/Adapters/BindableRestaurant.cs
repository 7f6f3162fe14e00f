/*
 * Wraps a Restaurant for binding: most properties read straight through to it, a few format text
 * for display, and the selected and favorite flags are view state that raise change notifications.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// A restaurant as a row of the location list and a marker of the map.
    /// </summary>
    public class BindableRestaurant : MvxNotifyPropertyChanged
    {
        private bool _isSelected;
        private bool _isFavorite;

        public BindableRestaurant(Restaurant restaurant) => Restaurant = restaurant;

        public Restaurant Restaurant { get; }
        public long Id => Restaurant.Id;
        public string Name => Restaurant.Name;
        public string StreetAddress => Restaurant.StreetAddress;
        /// <summary>
        /// Joins city, state and zip with spaces, e.g. Austin, TX, 78701 gives "Austin, TX 78701";
        /// when all three are empty the lone comma is trimmed away, leaving empty text.
        /// </summary>
        private string CityStateZip => string.Join(" ", new[] { Restaurant.City + ",", Restaurant.State, Restaurant.Zip }).Trim().TrimEnd(',');
        public string Address => Restaurant.StreetAddress + ", " + CityStateZip;
        /// <summary>
        /// A zero or negative distance shows no text; otherwise one decimal place, e.g. 1.26 gives
        /// "1.3 mi".
        /// </summary>
        public string DistanceText => Restaurant.Distance > 0 ? Restaurant.Distance.ToString("0.0") + " mi" : string.Empty;
        public double Latitude => Restaurant.Latitude;
        public double Longitude => Restaurant.Longitude;
        public bool IsAvailable => Restaurant.IsAvailable;
        public string AvailabilityMessage => Restaurant.AvailabilityMessage;
        public string Telephone => Restaurant.Telephone;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set { SetProperty(ref _isFavorite, value); }
        }
        public ICommand InfoCommand { get; set; }
        public override string ToString() => Name;
    }
}
