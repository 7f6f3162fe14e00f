// Stand-in for Mono.Android's Android.Locations: the device location from AndroidHost.CurrentLocation, and a Geocoder over a gazetteer JSON file beside the assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) => Provider = provider;
        public Location(Location l)
        {
            Provider = l.Provider;
            Latitude = l.Latitude;
            Longitude = l.Longitude;
            Accuracy = l.Accuracy;
            Time = l.Time;
        }
        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// A new Location has accuracy 10 and HasAccuracy is always true here, while an Android
        /// Location has no accuracy until one is set.
        /// </summary>
        public float Accuracy { get; set; } = 10f;
        public bool HasAccuracy => true;
        /// <summary>
        /// Time starts as the current time in milliseconds since 1970, while a new Android Location
        /// starts at 0.
        /// </summary>
        public long Time { get; set; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);
    }
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        private static readonly List<KeyValuePair<string, ILocationListener>> _listeners = new List<KeyValuePair<string, ILocationListener>>();
        public Location GetLastKnownLocation(string provider) => AndroidHost.CurrentLocation == null ? null : new Location(AndroidHost.CurrentLocation) { Provider = provider };
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            // The listeners are static and shared by every LocationManager, and minTime and
            // minDistance are ignored; registering the same listener twice adds two entries, so it
            // gets each update twice, while Android replaces the earlier request.
            lock (_listeners) { _listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener)); }
            var current = GetLastKnownLocation(provider);
            if (current != null) { AndroidHost.Post(() => listener.OnLocationChanged(current)); }
        }
        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_listeners) { _listeners.RemoveAll(p => p.Value == listener); }
        }
        internal static void NotifyAll(Location location)
        {
            KeyValuePair<string, ILocationListener>[] listeners;
            lock (_listeners) { listeners = _listeners.ToArray(); }
            foreach (var pair in listeners)
            {
                var copy = new Location(location) { Provider = pair.Key };
                AndroidHost.Post(() => pair.Value.OnLocationChanged(copy));
            }
        }
        internal static void Reset()
        {
            lock (_listeners) { _listeners.Clear(); }
        }
    }
    public class Address : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string Thoroughfare { get; set; }
    }
    public sealed class Geocoder : Java.Lang.Object
    {
        private static List<Entry> _entries;
        public Geocoder(Context context) { }
        /// <summary>
        /// Always true here, since lookups read the local gazetteer file rather than a platform
        /// geocoding service.
        /// </summary>
        public static bool IsPresent => true;
        public IList<Address> GetFromLocationName(string locationName, int maxResults)
        {
            var words = Words(locationName ?? throw new Java.Lang.IllegalArgumentException("locationName == null"));
            var scored = new List<KeyValuePair<int, Entry>>();
            foreach (var e in Entries())
            {
                var score = words.Count(w => Words(string.Join(" ", e.Name, e.Street, e.City, e.Zip)).Contains(w));
                var cityOrZip = words.Any(w => Words(e.City).Contains(w) || string.Equals(w, e.Zip, StringComparison.OrdinalIgnoreCase));
                if (score > 0 && (cityOrZip || score * 2 > words.Count)) { scored.Add(new KeyValuePair<int, Entry>(score, e)); }
            }
            return scored.OrderByDescending(p => string.Equals(p.Value.Name, locationName.Trim(), StringComparison.OrdinalIgnoreCase)).ThenByDescending(p => p.Key).Take(Math.Max(0, maxResults))
                .Select(p => new Address { Latitude = p.Value.Latitude, Longitude = p.Value.Longitude, Locality = p.Value.City, PostalCode = p.Value.Zip, Thoroughfare = p.Value.Street }).ToList();
        }
        public Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults) => Task.Run(() => GetFromLocationName(locationName, maxResults));
        private static HashSet<string> Words(string text) => new HashSet<string>((text ?? string.Empty).ToLowerInvariant().Split(new[] { ' ', ',', '.', ';', '#', '-' }, StringSplitOptions.RemoveEmptyEntries));
        private static List<Entry> Entries()
        {
            if (_entries != null) { return _entries; }
            var list = new List<Entry>();
            var file = Path.Combine(AppContext.BaseDirectory, "gazetteer.json");
            try
            {
                if (File.Exists(file))
                {
                    var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip, NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString };
                    list = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(file), options) ?? list;
                }
            }
            catch (JsonException)
            {
            }
            return _entries = list;
        }
        private sealed class Entry
        {
            public string Name { get; set; }
            public string City { get; set; }
            public string Zip { get; set; }
            public string Street { get; set; }
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }
    }
}
