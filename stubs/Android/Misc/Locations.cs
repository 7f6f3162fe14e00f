// Stand-in for Mono.Android's Android.Locations: the device location from AndroidHost.CurrentLocation, and a Geocoder over a gazetteer JSON file beside the assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    /// <summary>A position fix.</summary>
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
            Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public Location(Location l)
        {
            Provider = l.Provider;
            Latitude = l.Latitude;
            Longitude = l.Longitude;
            Accuracy = l.Accuracy;
            Altitude = l.Altitude;
            Time = l.Time;
            Speed = l.Speed;
            Bearing = l.Bearing;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; } = 10f;
        public bool HasAccuracy => true;
        public double Altitude { get; set; }
        public bool HasAltitude => false;
        public long Time { get; set; }
        public long ElapsedRealtimeNanos => Time * 1000000L;
        public float Speed { get; set; }
        public bool HasSpeed => false;
        public float Bearing { get; set; }
        public bool HasBearing => false;

        public float DistanceTo(Location dest)
        {
            var results = new float[1];
            DistanceBetween(Latitude, Longitude, dest.Latitude, dest.Longitude, results);
            return results[0];
        }

        public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            results[0] = (float)Geo.Meters(startLatitude, startLongitude, endLatitude, endLongitude);
        }

        public override string ToString() => "Location[" + Provider + " " + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
    }

    internal static class Geo
    {
        public static double Meters(double lat1, double lng1, double lat2, double lng2)
        {
            const double R = 6371000d;
            var dLat = (lat2 - lat1) * Math.PI / 180d;
            var dLng = (lng2 - lng1) * Math.PI / 180d;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * Math.PI / 180d) * Math.Cos(lat2 * Math.PI / 180d) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * R * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public enum Accuracy
    {
        NoRequirement = 0,
        Fine = 1,
        Coarse = 2,
    }

    public enum Power
    {
        NoRequirement = 0,
        Low = 1,
        Medium = 2,
        High = 3,
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    /// <summary>Location providers (gps, network, passive) all reporting AndroidHost.CurrentLocation; listeners hear each change on the main thread.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        private static readonly List<KeyValuePair<string, ILocationListener>> _listeners = new List<KeyValuePair<string, ILocationListener>>();

        public IList<string> AllProviders => new List<string> { GpsProvider, NetworkProvider, PassiveProvider };

        public IList<string> GetProviders(bool enabledOnly) => AllProviders;

        public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => AllProviders;

        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GpsProvider;

        public bool IsProviderEnabled(string provider) => true;

        public Location GetLastKnownLocation(string provider)
        {
            var current = AndroidHost.CurrentLocation;
            return current == null ? null : new Location(current) { Provider = provider };
        }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (_listeners)
            {
                _listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
            }
            var current = AndroidHost.CurrentLocation;
            if (current != null)
            {
                AndroidHost.Post(() => listener.OnLocationChanged(new Location(current) { Provider = provider }));
            }
        }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener, Looper looper) => RequestLocationUpdates(provider, minTime, minDistance, listener);

        public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper)
        {
            var current = AndroidHost.CurrentLocation;
            if (current != null)
            {
                AndroidHost.Post(() => listener.OnLocationChanged(new Location(current) { Provider = provider }));
            }
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_listeners)
            {
                _listeners.RemoveAll(p => p.Value == listener);
            }
        }

        /// <summary>Tells every registered listener about a new device location (posted to the main thread).</summary>
        internal static void NotifyAll(Location location)
        {
            KeyValuePair<string, ILocationListener>[] listeners;
            lock (_listeners)
            {
                listeners = _listeners.ToArray();
            }
            foreach (var pair in listeners)
            {
                var copy = new Location(location) { Provider = pair.Key };
                AndroidHost.Post(() => pair.Value.OnLocationChanged(copy));
            }
        }

        internal static void Reset()
        {
            lock (_listeners)
            {
                _listeners.Clear();
            }
        }
    }

    /// <summary>A postal address with coordinates.</summary>
    public class Address : Java.Lang.Object
    {
        private readonly List<string> _lines = new List<string>();

        public Address(Java.Util.Locale locale)
        {
            Locale = locale;
        }

        public Java.Util.Locale Locale { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool HasLatitude => true;
        public bool HasLongitude => true;
        public string FeatureName { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Phone { get; set; }
        public string Url { get; set; }
        public int MaxAddressLineIndex => _lines.Count - 1;

        public string GetAddressLine(int index) => index >= 0 && index < _lines.Count ? _lines[index] : null;

        public void SetAddressLine(int index, string line)
        {
            while (_lines.Count <= index)
            {
                _lines.Add(null);
            }
            _lines[index] = line;
        }

        public override string ToString() => "Address[" + string.Join(", ", _lines) + "]";
    }

    /// <summary>Looks addresses up in gazetteer.json (beside this assembly): entries whose name, city, zip or street match the query words.</summary>
    public sealed class Geocoder : Java.Lang.Object
    {
        private static List<Entry> _entries;
        private static readonly object _lock = new object();
        private readonly Java.Util.Locale _locale;

        public Geocoder(Context context)
            : this(context, Java.Util.Locale.Default)
        {
        }

        public Geocoder(Context context, Java.Util.Locale locale)
        {
            _locale = locale ?? Java.Util.Locale.Default;
        }

        public static bool IsPresent => true;

        public IList<Address> GetFromLocationName(string locationName, int maxResults)
        {
            if (locationName == null)
            {
                throw new Java.Lang.IllegalArgumentException("locationName == null");
            }
            var words = Words(locationName);
            if (words.Count == 0)
            {
                return new List<Address>();
            }
            var scored = new List<KeyValuePair<int, Entry>>();
            foreach (var entry in Entries())
            {
                var haystack = Words(string.Join(" ", entry.Name, entry.Street, entry.City, entry.Zip, entry.State));
                var score = words.Count(w => haystack.Contains(w));
                var cityOrZip = words.Any(w => Words(entry.City).Contains(w) || string.Equals(w, entry.Zip, StringComparison.OrdinalIgnoreCase));
                if (score > 0 && (cityOrZip || score == words.Count || score * 2 > words.Count))
                {
                    scored.Add(new KeyValuePair<int, Entry>(score, entry));
                }
            }
            return scored.OrderByDescending(p => p.Key).Take(Math.Max(0, maxResults)).Select(p => ToAddress(p.Value)).ToList();
        }

        public Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults) => Task.Run(() => GetFromLocationName(locationName, maxResults));

        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) =>
            Entries().OrderBy(e => Geo.Meters(latitude, longitude, e.Latitude, e.Longitude)).Take(Math.Max(0, maxResults)).Select(ToAddress).ToList();

        public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults) => Task.Run(() => GetFromLocation(latitude, longitude, maxResults));

        private Address ToAddress(Entry entry)
        {
            var address = new Address(_locale)
            {
                Latitude = entry.Latitude,
                Longitude = entry.Longitude,
                FeatureName = entry.Name ?? entry.Street,
                Thoroughfare = entry.Street,
                Locality = entry.City,
                AdminArea = entry.State,
                PostalCode = entry.Zip,
                CountryCode = "US",
                CountryName = "United States",
            };
            var line = 0;
            if (!string.IsNullOrEmpty(entry.Street))
            {
                address.SetAddressLine(line++, entry.Street);
            }
            var cityLine = string.Join(" ", new[] { entry.City + (entry.State != null ? "," : string.Empty), entry.State, entry.Zip }.Where(s => !string.IsNullOrEmpty(s)));
            if (cityLine.Length > 0)
            {
                address.SetAddressLine(line, cityLine);
            }
            return address;
        }

        private static HashSet<string> Words(string text) =>
            new HashSet<string>((text ?? string.Empty).ToLowerInvariant().Split(new[] { ' ', ',', '.', ';', '\t', '\n', '#', '-' }, StringSplitOptions.RemoveEmptyEntries));

        private static List<Entry> Entries()
        {
            lock (_lock)
            {
                if (_entries != null)
                {
                    return _entries;
                }
                var list = new List<Entry>();
                var file = Path.Combine(AppContext.BaseDirectory, "gazetteer.json");
                if (!File.Exists(file))
                {
                    file = Path.Combine(Path.GetDirectoryName(typeof(Geocoder).Assembly.Location) ?? string.Empty, "gazetteer.json");
                }
                if (File.Exists(file))
                {
                    try
                    {
                        using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                        {
                            var array = doc.RootElement.ValueKind == JsonValueKind.Array ? doc.RootElement : FirstArray(doc.RootElement);
                            if (array.ValueKind == JsonValueKind.Array)
                            {
                                foreach (var item in array.EnumerateArray())
                                {
                                    if (item.ValueKind == JsonValueKind.Object)
                                    {
                                        list.Add(new Entry
                                        {
                                            Name = Text(item, "name"),
                                            City = Text(item, "city"),
                                            Zip = Text(item, "zip") ?? Text(item, "postalCode") ?? Text(item, "zipCode"),
                                            Street = Text(item, "street") ?? Text(item, "address"),
                                            State = Text(item, "state"),
                                            Latitude = Number(item, "latitude") ?? Number(item, "lat") ?? 0,
                                            Longitude = Number(item, "longitude") ?? Number(item, "lng") ?? Number(item, "lon") ?? 0,
                                        });
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                _entries = list;
                return list;
            }
        }

        private static JsonElement FirstArray(JsonElement obj)
        {
            if (obj.ValueKind == JsonValueKind.Object)
            {
                foreach (var property in obj.EnumerateObject())
                {
                    if (property.Value.ValueKind == JsonValueKind.Array)
                    {
                        return property.Value;
                    }
                }
            }
            return default;
        }

        private static string Text(JsonElement item, string name)
        {
            foreach (var property in item.EnumerateObject())
            {
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.ValueKind == JsonValueKind.Number ? property.Value.GetRawText() : null;
                }
            }
            return null;
        }

        private static double? Number(JsonElement item, string name)
        {
            foreach (var property in item.EnumerateObject())
            {
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    if (property.Value.ValueKind == JsonValueKind.Number)
                    {
                        return property.Value.GetDouble();
                    }
                    if (property.Value.ValueKind == JsonValueKind.String && double.TryParse(property.Value.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value))
                    {
                        return value;
                    }
                }
            }
            return null;
        }

        private sealed class Entry
        {
            public string Name;
            public string City;
            public string Zip;
            public string Street;
            public string State;
            public double Latitude;
            public double Longitude;
        }
    }
}

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        public class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            /// <summary>The secure setting (android_id: a fixed id of the stand-in phone).</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? "5f2b9c0e7a1d4e38" : null;
        }

        public class System : Java.Lang.Object
        {
            public static string GetString(Android.Content.ContentResolver resolver, string name) => null;
        }
    }
}
