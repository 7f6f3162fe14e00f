using System.Collections.Generic;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// The opening hours of one handoff mode (or the business), as rows of day and hour ranges.
    /// </summary>
    public class VendorCalendar
    {
        public VendorCalendar(CalendarType type, string label, IList<KeyValuePair<string, IEnumerable<string>>> days)
        {
            Type = type;
            Label = label;
            Days = days;
        }

        public CalendarType Type { get; }
        public string Label { get; }
        public IList<KeyValuePair<string, IEnumerable<string>>> Days { get; }
    }
}
