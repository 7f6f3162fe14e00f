/*
 * Loads one restaurant by the id given to Init, then builds its two-line address and one
 * VendorCalendar per shown handoff mode, and selects the first calendar. After loading, the
 * favourite flag is read, and it is read again whenever a StateChangedMessage reports a change of
 * the current user. Toggling the favourite calls the add or remove endpoint, or opens login when
 * nobody is signed in. The other commands open the map, the menu (or an ordering-availability
 * notice when the restaurant is not available), and a phone call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AppCore.Messaging.Messages;
using AppCore.Services;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.User;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.PhoneCall;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// A restaurant's address, phone and opening hours per handoff mode, and the favourite toggle.
    /// </summary>
    public class VendorInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// These types only filter the calendars. The order of Hours comes from
        /// restaurant.Calendars, because GroupBy yields groups in the order their first members
        /// appear.
        /// </summary>
        private static readonly CalendarType[] ShownCalendars =
        {
            CalendarType.Business, CalendarType.Delivery, CalendarType.Curbside, CalendarType.DriveThru, CalendarType.DineIn
        };

        private long _restaurantId;
        private Restaurant _restaurant;
        private IList<VendorCalendar> _hours = new List<VendorCalendar>();
        private CalendarType _selectedCalendarType;
        private bool _isFavorite;

        public VendorInfoViewModel()
        {
            UpdateFavoriteLocationCommand = CreateCommand(UpdateFavoriteLocationAsync);
            ShowLocationCommand = CreateSyncCommand(() => ShowViewModel<VendorLocationViewModel>(new { restaurantId = _restaurantId }));
            ViewMenuCommand = CreateSyncCommand(() =>
            {
                // Comparing with false sends a null Restaurant (not loaded yet) or an unknown
                // availability to the menu. Only an explicit false opens the notice.
                if (Restaurant?.IsAvailable == false)
                {
                    ShowViewModel<NotifyOrderingAvailableViewModel>(new { restaurantId = _restaurantId });
                }
                else
                {
                    ShowViewModel<VendorMenuViewModel>(new { restaurantId = _restaurantId });
                }
            });
            CallCommand = CreateSyncCommand(Call);
            Subscribe<StateChangedMessage>(message =>
            {
                if (message.PropertyName == nameof(IStateManager.CurrentUser))
                {
                    _ = RunSafeAsync(ReadFavoriteAsync);
                }
            });
        }

        public Restaurant Restaurant
        {
            get { return _restaurant; }
            private set { SetProperty(ref _restaurant, value); }
        }

        /// <summary>
        /// Gives null before loading, else for example "1 Main St" on the first line and
        /// "Springfield, IL 62701" on the second. It is computed, so nothing raises its change by
        /// itself.
        /// </summary>
        public string Address => Restaurant == null ? null
            : Restaurant.StreetAddress + Environment.NewLine + Restaurant.City + ", " + Restaurant.State + " " + Restaurant.Zip;

        public IList<VendorCalendar> Hours
        {
            get { return _hours; }
            private set { SetProperty(ref _hours, value); }
        }
        public CalendarType SelectedCalendarType
        {
            get { return _selectedCalendarType; }
            set { SetProperty(ref _selectedCalendarType, value); }
        }
        public bool IsFavorite
        {
            get { return _isFavorite; }
            private set { SetProperty(ref _isFavorite, value); }
        }
        public IMvxCommand UpdateFavoriteLocationCommand { get; }
        public IMvxCommand ShowLocationCommand { get; }
        public IMvxCommand CallCommand { get; }
        public IMvxCommand ViewMenuCommand { get; }

        public void Init(long restaurantId) => _restaurantId = restaurantId;

        protected override async Task<bool> LoadAsync()
        {
            var restaurant = await ApiClient.GetRestaurantAsync(_restaurantId);
            Restaurant = restaurant;
            // Address has no setter of its own, so its change must be raised by hand once
            // Restaurant is set.
            RaisePropertyChanged(nameof(Address));
            // A restaurant with two calendars of the same type, say two Delivery entries, keeps
            // only the first of them. Types outside ShownCalendars are dropped before grouping.
            Hours = restaurant.Calendars
                .Where(c => ShownCalendars.Contains(c.Type))
                .GroupBy(c => c.Type)
                .Select(g => ToCalendar(g.First()))
                .ToList();
            // With no shown calendars, Hours is empty and the selection falls back to Unknown.
            SelectedCalendarType = Hours.FirstOrDefault()?.Type ?? CalendarType.Unknown;

            await ReadFavoriteAsync();
            return true;
        }

        private async Task<int> ReadFavoriteAsync()
        {
            // The && short-circuits, so a signed-out user gets false without any API call.
            IsFavorite = IsUserLoggedIn && (await ApiClient.GetFavoriteLocationsAsync()).Any(r => r.Id == _restaurantId);
            return CommandSucceeded;
        }

        private static VendorCalendar ToCalendar(RestaurantCalendar calendar)
        {
            // Days come in DayOfWeek order, Sunday to Saturday, keyed by the English enum name
            // such as "Monday". A day with no ranges is left out, and one with two ranges lists
            // both.
            var days = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>()
                .Select(day => new KeyValuePair<string, IEnumerable<string>>(
                    day.ToString(),
                    calendar.Ranges.Where(r => r.Weekday == day).Select(r => FormatTime(r.Start) + " - " + FormatTime(r.End)).ToList()))
                .Where(pair => pair.Value.Any())
                .ToList();
            // An empty or null label falls back to the enum name, for example "Curbside".
            return new VendorCalendar(calendar.Type, string.IsNullOrEmpty(calendar.Label) ? calendar.Type.ToString() : calendar.Label, days);
        }

        private static string FormatTime(string time)
        {
            // For example "13:30" becomes "1:30 PM". Text that is not a 24-hour HH:mm time, such
            // as "24:00" or "1:30pm", is returned unchanged.
            return DateTime.TryParseExact(time, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed)
                ? parsed.ToString("h:mm tt", CultureInfo.GetCultureInfo("en-US"))
                : time;
        }

        private async Task<int> UpdateFavoriteLocationAsync()
        {
            if (!IsUserLoggedIn)
            {
                ShowViewModel<LoginViewModel>();
                return CommandSucceeded;
            }

            // IsFavorite changes only after the API call returns, so if the call throws the flag
            // keeps its old value.
            if (IsFavorite)
            {
                await ApiClient.RemoveFavoriteLocationAsync(_restaurantId);
                IsFavorite = false;
            }
            else
            {
                await ApiClient.AddFavoriteLocationAsync(_restaurantId);
                IsFavorite = true;
            }

            return CommandSucceeded;
        }

        private void Call()
        {
            // With no phone number nothing happens. If no phone-call task is registered, the
            // null-conditional call is skipped.
            if (!string.IsNullOrEmpty(Restaurant?.Telephone))
            {
                TryResolve<IMvxPhoneCallTask>()?.MakePhoneCall(Restaurant.Name, Restaurant.Telephone);
            }
        }
    }
}
