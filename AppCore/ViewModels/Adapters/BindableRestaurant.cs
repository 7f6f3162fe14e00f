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

        public BindableRestaurant(Restaurant restaurant)
        {
            Restaurant = restaurant;
        }

        public Restaurant Restaurant { get; }

        public long Id => Restaurant.Id;

        public string Name => Restaurant.Name;

        public string StreetAddress => Restaurant.StreetAddress;

        public string CityStateZip => string.Join(" ", new[] { Restaurant.City + ",", Restaurant.State, Restaurant.Zip }).Trim().TrimEnd(',');

        public string Address => Restaurant.StreetAddress + ", " + CityStateZip;

        public double Latitude => Restaurant.Latitude;

        public double Longitude => Restaurant.Longitude;

        public double Distance => Restaurant.Distance;

        public string DistanceText => Restaurant.Distance > 0 ? Restaurant.Distance.ToString("0.0") + " mi" : string.Empty;

        public bool IsAvailable => Restaurant.IsAvailable;

        public string AvailabilityMessage => Restaurant.AvailabilityMessage;

        public string Telephone => Restaurant.Telephone;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        /// <summary>
        /// Set by the owning view model; a row's tap or a map marker's info window runs it with this item.
        /// </summary>
        public ICommand SelectCommand { get; set; }

        /// <summary>
        /// Opens the restaurant's details (VendorInfo).
        /// </summary>
        public ICommand InfoCommand { get; set; }

        public override string ToString() => Name;
    }
}
