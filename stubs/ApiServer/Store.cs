// Stand-in for the ordering API server's state: restaurants, menus, baskets, orders and users kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using OloApiClient;
using OloApiClient.Entities;

namespace ApiServer
{
    /// <summary>
    /// All state of the server and the rules applied to it. Every public method takes the lock.
    /// </summary>
    public partial class Store
    {
        private static readonly CultureInfo Money = CultureInfo.GetCultureInfo("en-US");
        private const int CancelWindowMinutes = 2;
        private const int DeliveryMinutes = 20;

        private readonly object _lock = new object();
        private readonly Dictionary<long, Restaurant> _restaurants = new Dictionary<long, Restaurant>();
        private readonly Dictionary<long, Menu> _menus = new Dictionary<long, Menu>();
        private readonly Dictionary<string, CouponSeed> _coupons = new Dictionary<string, CouponSeed>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, GiftCardSeed> _giftCards = new Dictionary<string, GiftCardSeed>();
        private readonly Dictionary<long, UserRecord> _users = new Dictionary<long, UserRecord>();
        private readonly Dictionary<string, long> _tokens = new Dictionary<string, long>();
        private readonly Dictionary<string, BasketRecord> _baskets = new Dictionary<string, BasketRecord>();
        private readonly Dictionary<string, OrderRecord> _orders = new Dictionary<string, OrderRecord>();
        private TimeSpan _clockOffset = TimeSpan.Zero;
        private long _nextId = 1000;
        private long _nextOrderNumber = 100001;

        public Store(SeedData seed)
        {
            foreach (var restaurant in seed.Restaurants)
            {
                _restaurants[restaurant.Id] = restaurant;
            }
            foreach (var menuSeed in seed.Menus)
            {
                foreach (var restaurantId in menuSeed.RestaurantIds)
                {
                    var menu = Clone(menuSeed.Menu);
                    menu.RestaurantId = restaurantId;
                    foreach (var category in menu.Categories)
                    {
                        foreach (var product in category.Products)
                        {
                            product.CategoryId = category.Id;
                        }
                    }
                    _menus[restaurantId] = menu;
                }
            }
            foreach (var coupon in seed.Coupons)
            {
                _coupons[coupon.Code] = coupon;
            }
            foreach (var card in seed.GiftCards)
            {
                _giftCards[card.Number] = card;
            }
            foreach (var userSeed in seed.Users)
            {
                SeedUser(userSeed);
            }
        }

        /// <summary>
        /// Notify-me requests: (restaurant id, e-mail).
        /// </summary>
        public List<KeyValuePair<long, string>> NotifyRequests { get; } = new List<KeyValuePair<long, string>>();

        /// <summary>
        /// E-mail addresses that asked for a password reset.
        /// </summary>
        public List<string> PasswordResetRequests { get; } = new List<string>();

        public List<FeedbackSubmission> Feedback { get; } = new List<FeedbackSubmission>();

        public DateTime Now => DateTime.Now + _clockOffset;

        /// <summary>
        /// Moves the server's clock forward (orders' status follows it).
        /// </summary>
        public void AdvanceClock(TimeSpan by)
        {
            lock (_lock)
            {
                _clockOffset += by;
            }
        }

        // Restaurants

        public List<Restaurant> RestaurantsNear(double latitude, double longitude, double radiusMiles, int limit)
        {
            lock (_lock)
            {
                return _restaurants.Values
                    .Select(r =>
                    {
                        var copy = Clone(r);
                        copy.Distance = Math.Round(Geo.MilesBetween(latitude, longitude, r.Latitude, r.Longitude), 2);
                        return copy;
                    })
                    .Where(r => r.Distance <= radiusMiles)
                    .OrderBy(r => r.Distance)
                    .Take(limit <= 0 ? int.MaxValue : limit)
                    .ToList();
            }
        }

        public Restaurant GetRestaurant(long id)
        {
            lock (_lock)
            {
                return Clone(FindRestaurant(id));
            }
        }

        public Menu GetMenu(long restaurantId)
        {
            lock (_lock)
            {
                FindRestaurant(restaurantId);
                if (!_menus.TryGetValue(restaurantId, out var menu))
                {
                    throw ApiError.NotFound("This location has no menu.");
                }
                return Clone(menu);
            }
        }

        public void NotifyWhenOrderingAvailable(long restaurantId, string emailAddress)
        {
            lock (_lock)
            {
                FindRestaurant(restaurantId);
                if (!IsEmail(emailAddress))
                {
                    throw ApiError.BadRequest("Please enter a valid e-mail address.");
                }
                NotifyRequests.Add(new KeyValuePair<long, string>(restaurantId, emailAddress.Trim()));
            }
        }

        public void SubmitFeedback(FeedbackSubmission feedback, string token)
        {
            lock (_lock)
            {
                if (feedback == null || string.IsNullOrWhiteSpace(feedback.Text))
                {
                    throw ApiError.BadRequest("Please enter your feedback.");
                }
                var user = OptionalUser(token);
                if (user != null)
                {
                    feedback.FullName = feedback.FullName ?? (user.FirstName + " " + user.LastName);
                    feedback.EmailAddress = feedback.EmailAddress ?? user.EmailAddress;
                }
                else if (!IsEmail(feedback.EmailAddress))
                {
                    throw ApiError.BadRequest("Please enter a valid e-mail address.");
                }
                Feedback.Add(feedback);
            }
        }

        // Helpers

        private Restaurant FindRestaurant(long id)
        {
            if (!_restaurants.TryGetValue(id, out var restaurant))
            {
                throw ApiError.NotFound("Location not found.");
            }
            return restaurant;
        }

        private long NextId() => ++_nextId;

        private static T Clone<T>(T value)
        {
            if (value == null)
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, OloJson.Options), OloJson.Options);
        }

        private static bool IsEmail(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            var at = value.IndexOf('@');
            return at > 0 && value.IndexOf('.', at) > at + 1 && !value.Trim().Contains(' ');
        }

        private static string M(decimal amount) => amount.ToString("C", Money);

        private static decimal Round(decimal amount) => Math.Round(amount, 2, MidpointRounding.AwayFromZero);

        // Hours

        private static CalendarType CalendarFor(DeliveryMode mode)
        {
            switch (mode)
            {
                case DeliveryMode.Curbside: return CalendarType.Curbside;
                case DeliveryMode.DriveThru: return CalendarType.DriveThru;
                case DeliveryMode.WaitToBeSeated: return CalendarType.DineIn;
                case DeliveryMode.Delivery:
                case DeliveryMode.Dispatch: return CalendarType.Delivery;
                default: return CalendarType.Business;
            }
        }

        private static List<CalendarRange> RangesFor(Restaurant restaurant, DeliveryMode mode)
        {
            var type = CalendarFor(mode);
            var calendar = restaurant.Calendars.FirstOrDefault(c => c.Type == type)
                ?? restaurant.Calendars.FirstOrDefault(c => c.Type == CalendarType.Business);
            return calendar?.Ranges ?? new List<CalendarRange>();
        }

        private static TimeSpan ParseTime(string value)
        {
            var parts = (value ?? "0:0").Split(':');
            return TimeSpan.FromMinutes(int.Parse(parts[0], CultureInfo.InvariantCulture) * 60 + (parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0));
        }

        private static bool IsOpenAt(Restaurant restaurant, DeliveryMode mode, DateTime time)
        {
            return RangesFor(restaurant, mode).Any(r => r.Weekday == time.DayOfWeek
                && time.TimeOfDay >= ParseTime(r.Start) && time.TimeOfDay <= ParseTime(r.End));
        }

        /// <summary>
        /// The first moment at or after <paramref name="from"/> that falls in the hours of the mode, or null.
        /// </summary>
        private static DateTime? NextOpenTime(Restaurant restaurant, DeliveryMode mode, DateTime from)
        {
            var ranges = RangesFor(restaurant, mode);
            for (var day = 0; day <= 7; day++)
            {
                var date = from.Date.AddDays(day);
                var candidates = ranges.Where(r => r.Weekday == date.DayOfWeek)
                    .Select(r => new { Start = date + ParseTime(r.Start), End = date + ParseTime(r.End) })
                    .Where(r => r.End >= from)
                    .OrderBy(r => r.Start);
                foreach (var range in candidates)
                {
                    return range.Start > from ? range.Start : from;
                }
            }
            return null;
        }

        private DateTime EarliestReadyTime(Restaurant restaurant, DeliveryMode mode)
        {
            var from = Now.AddMinutes(restaurant.LeadTimeMinutes);
            var time = NextOpenTime(restaurant, mode, from) ?? from;
            var rounded = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0, time.Kind);
            return rounded < time ? rounded.AddMinutes(1) : rounded;
        }
    }
}
