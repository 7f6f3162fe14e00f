/*
 * Holds the attribute options built from the latest search results and the user's selections on
 * them, raising Changed after every rebuild, toggle or reset. A restaurant matches when it has
 * every selected attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>The location filter shared by the find-locations screen and the filter screen (one per app start, kept in the
    /// IoC container).</summary>
    public class LocationFilter
    {
        private List<FilterOption> _options = new List<FilterOption>();
        public event EventHandler Changed;

        /// <summary>
        /// Returns the registered instance, creating and registering one on first use, so later
        /// callers get that same filter.
        /// </summary>
        public static LocationFilter Current
        {
            get
            {
                if (Mvx.TryResolve<LocationFilter>(out var filter))
                {
                    return filter;
                }

                filter = new LocationFilter();
                Mvx.RegisterSingleton(filter);
                return filter;
            }
        }

        public IList<FilterOption> Options => _options;
        public bool IsActive => _options.Any(option => option.IsSelected);

        public void SetRestaurants(IEnumerable<Restaurant> restaurants)
        {
            // Selections are carried over by name. For example, with Wi-Fi selected and new
            // results offering Patio and Wi-Fi, the rebuilt options are Patio and Wi-Fi, sorted,
            // with Wi-Fi still selected; a selected name that is absent from the new results is
            // dropped.
            var selected = new HashSet<string>(_options.Where(o => o.IsSelected).Select(o => o.Name));
            _options = restaurants.SelectMany(r => r.Attributes ?? new List<string>())
                .Distinct()
                .OrderBy(name => name)
                .Select(name => new FilterOption(name) { IsSelected = selected.Contains(name) })
                .ToList();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Toggle(FilterOption option)
        {
            // A null option is ignored without raising Changed.
            if (option == null)
            {
                return;
            }

            option.IsSelected = !option.IsSelected;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Reset()
        {
            foreach (var option in _options)
            {
                option.IsSelected = false;
            }

            // Raised even when nothing was selected.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool Matches(Restaurant restaurant)
        {
            var attributes = restaurant.Attributes ?? new List<string>();
            // With nothing selected every restaurant matches; attribute names must match exactly.
            return _options.Where(o => o.IsSelected).All(o => attributes.Contains(o.Name));
        }
    }
}
