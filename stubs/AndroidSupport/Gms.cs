// Stand-in for Google Play services (Xamarin.GooglePlayServices.Basement/Maps): availability always Success; a map that keeps markers and camera and lets the host raise marker clicks.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Common
{
    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    /// <summary>Play services are always available.</summary>
    public sealed class GooglePlayServicesUtil : Java.Lang.Object
    {
        public static int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }

        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
        {
            var dialog = new Dialog(activity);
            dialog.SetTitle("Google Play services error " + errorCode);
            return dialog;
        }
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }
    }
}

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public static class MapsInitializer
    {
        public static int Initialize(Context context)
        {
            return Android.Gms.Common.ConnectionResult.Success;
        }
    }

    /// <summary>A camera move: the target and zoom it sets.</summary>
    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float? zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        internal LatLng Target { get; }

        internal float? Zoom { get; }
    }

    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewLatLng(LatLng latLng)
        {
            return new CameraUpdate(latLng, null);
        }

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate(latLng, zoom);
        }

        public static CameraUpdate ZoomTo(float zoom)
        {
            return new CameraUpdate(null, zoom);
        }

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
        {
            return new CameraUpdate(bounds.Center, null);
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MapToolbarEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
        public bool CompassEnabled { get; set; } = true;
        public bool ScrollGesturesEnabled { get; set; } = true;
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool RotateGesturesEnabled { get; set; } = true;
        public bool TiltGesturesEnabled { get; set; } = true;
        public bool AllGesturesEnabled
        {
            set
            {
                ScrollGesturesEnabled = value;
                ZoomGesturesEnabled = value;
                RotateGesturesEnabled = value;
                TiltGesturesEnabled = value;
            }
        }
    }

    /// <summary>
    /// A map that keeps its markers, camera and settings. The host raises marker and info-window taps
    /// with <see cref="PerformMarkerClick"/> and <see cref="PerformInfoWindowClick"/>.
    /// All maps created are listed in <see cref="AllMaps"/>.
    /// </summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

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

        public event EventHandler<MapClickEventArgs> MapClick;

        /// <summary>The MapView or fragment view that shows this map.</summary>
        public View View { get; }

        public static IList<GoogleMap> AllMaps
        {
            get
            {
                var result = new List<GoogleMap>();
                lock (_allMaps)
                {
                    _allMaps.RemoveAll(w => !w.TryGetTarget(out _));
                    foreach (var weak in _allMaps)
                    {
                        if (weak.TryGetTarget(out var map))
                        {
                            result.Add(map);
                        }
                    }
                }
                return result;
            }
        }

        public IList<Marker> Markers => _markers.AsReadOnly();

        public LatLng CameraTarget { get; private set; }

        public float CameraZoom { get; private set; } = 2f;

        public CameraPosition CameraPosition => new CameraPosition(CameraTarget, CameraZoom, 0, 0);

        public bool MyLocationEnabled { get; set; }

        public int MapType { get; set; } = MapTypeNormal;

        public UiSettings UiSettings { get; } = new UiSettings();

        public IInfoWindowAdapter InfoWindowAdapter { get; private set; }

        public int[] Padding { get; private set; } = new int[4];

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + _nextMarkerId++, options);
            _markers.Add(marker);
            return marker;
        }

        public void Clear()
        {
            foreach (var marker in _markers)
            {
                marker.Removed = true;
            }
            _markers.Clear();
        }

        public void MoveCamera(CameraUpdate update)
        {
            Apply(update);
        }

        public void AnimateCamera(CameraUpdate update)
        {
            Apply(update);
        }

        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            Apply(update);
            callback?.OnFinish();
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter)
        {
            InfoWindowAdapter = adapter;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            Padding = new[] { left, top, right, bottom };
        }

        public void SetOnMarkerClickListener(IOnMarkerClickListener listener)
        {
            _markerClickListener = listener;
        }

        public void SetOnInfoWindowClickListener(IOnInfoWindowClickListener listener)
        {
            _infoWindowClickListener = listener;
        }

        private IOnMarkerClickListener _markerClickListener;
        private IOnInfoWindowClickListener _infoWindowClickListener;

        /// <summary>A tap on a marker: the listeners, then (unless one consumed it) the info window opens and the camera centres on it.</summary>
        public bool PerformMarkerClick(Marker marker)
        {
            bool consumed = false;
            if (_markerClickListener != null)
            {
                consumed = _markerClickListener.OnMarkerClick(marker);
            }
            if (MarkerClick != null)
            {
                var args = new MarkerClickEventArgs(true, marker);
                MarkerClick(this, args);
                consumed |= args.Handled;
            }
            if (!consumed)
            {
                marker.ShowInfoWindow();
                CameraTarget = marker.Position;
            }
            return consumed;
        }

        /// <summary>A tap on a marker's info window.</summary>
        public void PerformInfoWindowClick(Marker marker)
        {
            _infoWindowClickListener?.OnInfoWindowClick(marker);
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        }

        internal void ShowInfoWindow(Marker marker)
        {
            foreach (var other in _markers)
            {
                other.InfoWindowShown = other == marker;
            }
            if (InfoWindowAdapter != null)
            {
                marker.InfoWindowView = InfoWindowAdapter.GetInfoWindow(marker) ?? InfoWindowAdapter.GetInfoContents(marker);
            }
        }

        internal void Remove(Marker marker)
        {
            _markers.Remove(marker);
        }

        private void Apply(CameraUpdate update)
        {
            if (update.Target != null)
            {
                CameraTarget = update.Target;
            }
            if (update.Zoom.HasValue)
            {
                CameraZoom = update.Zoom.Value;
            }
        }

        public interface IInfoWindowAdapter : IJavaObject
        {
            View GetInfoContents(Marker marker);

            View GetInfoWindow(Marker marker);
        }

        public interface IOnMarkerClickListener : IJavaObject
        {
            bool OnMarkerClick(Marker marker);
        }

        public interface IOnInfoWindowClickListener : IJavaObject
        {
            void OnInfoWindowClick(Marker marker);
        }

        public interface ICancelableCallback : IJavaObject
        {
            void OnCancel();

            void OnFinish();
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
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point)
            {
                Point = point;
            }

            public LatLng Point { get; }
        }
    }

    /// <summary>Delivers its map to GetMapAsync callers on the main queue.</summary>
    internal sealed class MapHolder
    {
        private readonly Func<View> _view;
        private GoogleMap _map;

        public MapHolder(Func<View> view)
        {
            _view = view;
        }

        public GoogleMap Map => _map ?? (_map = new GoogleMap(_view()));

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            AndroidHost.Post(() => callback.OnMapReady(Map));
        }
    }

    /// <summary>A view showing a map; forward the lifecycle calls as on Android (they do nothing here).</summary>
    public class MapView : FrameLayout
    {
        private readonly MapHolder _holder;

        public MapView(Context context)
            : base(context)
        {
            _holder = new MapHolder(() => this);
        }

        public MapView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _holder = new MapHolder(() => this);
        }

        public MapView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            _holder = new MapHolder(() => this);
        }

        protected MapView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _holder = new MapHolder(() => this);
        }

        public GoogleMap Map => _holder.Map;

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            _holder.GetMapAsync(callback);
        }

        public void OnCreate(Bundle savedInstanceState) { }
        public void OnStart() { }
        public void OnResume() { }
        public void OnPause() { }
        public void OnStop() { }
        public void OnDestroy() { }
        public void OnLowMemory() { }
        public void OnSaveInstanceState(Bundle outState) { }
    }

    /// <summary>A fragment whose view is a MapView.</summary>
    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        private MapView _mapView;
        private readonly List<IOnMapReadyCallback> _pending = new List<IOnMapReadyCallback>();

        public SupportMapFragment()
        {
        }

        protected SupportMapFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public static SupportMapFragment NewInstance()
        {
            return new SupportMapFragment();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            EnsureMapView(inflater.Context);
            return _mapView;
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            var context = Activity ?? (Context)Application.Context;
            EnsureMapView(context);
            _mapView.GetMapAsync(callback);
        }

        private void EnsureMapView(Context context)
        {
            if (_mapView == null)
            {
                _mapView = new MapView(context);
            }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString()
        {
            return "lat/lng: (" + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
        }
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string description)
        {
            Description = description;
        }

        internal string Description { get; }
    }

    public sealed class BitmapDescriptorFactory : Java.Lang.Object
    {
        public const float HueRed = 0f;
        public const float HueAzure = 210f;

        public static BitmapDescriptor DefaultMarker()
        {
            return new BitmapDescriptor("default");
        }

        public static BitmapDescriptor DefaultMarker(float hue)
        {
            return new BitmapDescriptor("default:" + hue);
        }

        public static BitmapDescriptor FromResource(int resourceId)
        {
            return new BitmapDescriptor("resource:" + resourceId);
        }

        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image)
        {
            return new BitmapDescriptor("bitmap");
        }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public bool Visible { get; private set; } = true;

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }

        public MarkerOptions InvokeIcon(BitmapDescriptor icon)
        {
            return SetIcon(icon);
        }

    }

    /// <summary>A marker on a map: position, title, snippet and whether its info window is open.</summary>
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
            Icon = options.Icon;
            Visible = options.Visible;
        }

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        public BitmapDescriptor Icon { get; private set; }

        public bool Visible { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public bool IsInfoWindowShown => InfoWindowShown;

        internal bool InfoWindowShown { get; set; }

        internal bool Removed { get; set; }

        /// <summary>The view the info-window adapter gave when the info window was last shown.</summary>
        public View InfoWindowView { get; internal set; }

        public void SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
        }

        public void ShowInfoWindow()
        {
            _map.ShowInfoWindow(this);
        }

        public void HideInfoWindow()
        {
            InfoWindowShown = false;
        }

        public void Remove()
        {
            Removed = true;
            _map.Remove(this);
        }
    }
}
