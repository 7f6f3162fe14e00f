// Stand-in for Google Play services (Xamarin.GooglePlayServices.Basement/Maps): availability always Success; a map that keeps markers and camera and lets the host raise marker clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public sealed class GooglePlayServicesUtil : Java.Lang.Object
    {
        public static int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        /// <summary>
        /// This gives an empty Dialog whatever the code, while the library builds a dialog that
        /// explains the given error.
        /// </summary>
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode) => new Dialog(activity);
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal LatLng Target;
        internal float? Zoom;
    }

    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate { Target = latLng };
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MapToolbarEnabled { get; set; } = true;
    }

    /// <summary>
    /// A map keeping markers, camera and settings; the host raises taps with PerformMarkerClick/PerformInfoWindowClick and finds maps in AllMaps.
    /// </summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        private static readonly List<WeakReference<GoogleMap>> _allMaps = new List<WeakReference<GoogleMap>>();
        private readonly List<Marker> _markers = new List<Marker>();
        private int _nextMarkerId;

        internal GoogleMap(View view)
        {
            View = view;
            lock (_allMaps)
            {
                _allMaps.Add(new WeakReference<GoogleMap>(this));
            }
        }

        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public View View { get; }
        public IList<Marker> Markers => _markers.AsReadOnly();
        public LatLng CameraTarget { get; private set; }
        public float CameraZoom { get; private set; } = 2f;
        public bool MyLocationEnabled { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public IInfoWindowAdapter InfoWindowAdapter { get; private set; }
        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => InfoWindowAdapter = adapter;
        /// <summary>
        /// The padding is ignored here, while the library moves the map controls and the visible
        /// centre inward by it.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom) { }
        /// <summary>
        /// The camera jumps to the target at once here, while the library moves it there over an
        /// animation.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);
        public void Clear() => _markers.Clear();

        public static IList<GoogleMap> AllMaps
        {
            get
            {
                lock (_allMaps)
                {
                    return _allMaps.Select(w => w.TryGetTarget(out var map) ? map : null).Where(m => m != null).ToList();
                }
            }
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + _nextMarkerId++, options);
            _markers.Add(marker);
            return marker;
        }

        public void MoveCamera(CameraUpdate update)
        {
            CameraTarget = update.Target ?? CameraTarget;
            CameraZoom = update.Zoom ?? CameraZoom;
        }

        /// <summary>
        /// A tap on a marker: MarkerClick, then unless handled the info window opens and the camera centres on it.
        /// </summary>
        public bool PerformMarkerClick(Marker marker)
        {
            var args = new MarkerClickEventArgs(false, marker);
            MarkerClick?.Invoke(this, args);
            if (!args.Handled)
            {
                marker.ShowInfoWindow();
                CameraTarget = marker.Position;
            }
            return args.Handled;
        }

        public void PerformInfoWindowClick(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));

        internal void ShowInfoWindow(Marker marker)
        {
            _markers.ForEach(m => m.IsInfoWindowShown = m == marker);
            marker.InfoWindowView = InfoWindowAdapter == null ? null : InfoWindowAdapter.GetInfoWindow(marker) ?? InfoWindowAdapter.GetInfoContents(marker);
        }

        public interface IInfoWindowAdapter : IJavaObject
        {
            View GetInfoContents(Marker marker);
            View GetInfoWindow(Marker marker);
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }
            public Marker Marker { get; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) => Marker = marker;
            public Marker Marker { get; }
        }
    }

    /// <summary>
    /// A view showing a map; GetMapAsync calls back on the main queue; the lifecycle calls do nothing.
    /// </summary>
    public class MapView : FrameLayout
    {
        private GoogleMap _map;

        public MapView(Context context) : base(context) { }

        public void GetMapAsync(IOnMapReadyCallback callback) => AndroidHost.Post(() => callback.OnMapReady(_map = _map ?? new GoogleMap(this)));
        public void OnCreate(Bundle savedInstanceState) { }
        public void OnPause() { }
        public void OnDestroy() { }
    }

    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        private MapView _mapView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => MapView(inflater.Context);
        public void GetMapAsync(IOnMapReadyCallback callback) => MapView(Activity ?? Application.Context).GetMapAsync(callback);
        private MapView MapView(Context context) => _mapView = _mapView ?? new MapView(context);
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // Values are kept as given here, while the library clamps latitude to between -90 and
            // 90 and wraps longitude into the range from -180 to 180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title, Snippet;

        public MarkerOptions SetPosition(LatLng position) => Set(() => Position = position);
        public MarkerOptions SetTitle(string title) => Set(() => Title = title);
        public MarkerOptions SetSnippet(string snippet) => Set(() => Snippet = snippet);

        private MarkerOptions Set(Action set)
        {
            set();
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        private readonly Android.Gms.Maps.GoogleMap _map;

        internal Marker(Android.Gms.Maps.GoogleMap map, string id, MarkerOptions options)
        {
            _map = map;
            Id = id;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public bool Visible { get; set; } = true;
        public bool IsInfoWindowShown { get; internal set; }
        public View InfoWindowView { get; internal set; }
        public void ShowInfoWindow() => _map.ShowInfoWindow(this);
    }
}
