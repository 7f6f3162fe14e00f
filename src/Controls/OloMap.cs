/*
 * Hosts a Google map in a FrameLayout by adding a SupportMapFragment to this view's id and waiting
 * for OnMapReady. Restaurants are drawn as markers, and _markerRestaurantMap links each marker id
 * to the restaurant's index, so an info-window click can find the restaurant and pass it to
 * Command. UpdateMap runs both when Restaurants is set and when the map becomes ready, so
 * whichever happens second draws the markers. MyLocationEnabled is stored and applied to the map
 * either right away or once it is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCore.ViewModels.Adapters;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Controls
{
    public class OloMap : FrameLayout, IOnMapReadyCallback
    {
        private GoogleMap _map;
        /// <summary>
        /// Maps a marker id to that restaurant's position in _restaurants. It is cleared and
        /// rebuilt on every UpdateMap, together with the markers.
        /// </summary>
        private Dictionary<string, int> _markerRestaurantMap;
        private OloMapMarkerPopupAdapter _markerPopupAdapter;
        private IEnumerable<BindableRestaurant> _restaurants;
        private ICommand _command;
        private bool _myLocationEnabled;

        public OloMap(Context context) : base(context)
        {
            Init(context);
        }

        public OloMap(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public OloMap(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        public OloMap(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(context);
        }

        protected OloMap(IntPtr javaRef, Android.Runtime.JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }

        public IEnumerable<BindableRestaurant> Restaurants
        {
            get => _restaurants;
            set
            {
                // A null list is ignored and the current markers stay; an empty collection clears
                // them.
                if (value == null)
                {
                    return;
                }

                _restaurants = value;
                UpdateMap();
            }
        }

        public ICommand Command
        {
            get => _command;
            set
            {
                // A null command is ignored, so once set, Command cannot be reset to null.
                if (value == null)
                {
                    return;
                }

                _command = value;
            }
        }

        public bool MyLocationEnabled
        {
            get => _myLocationEnabled;
            set
            {
                _myLocationEnabled = value;

                // Before the map is ready the flag is only stored, and OnMapReady applies it.
                if (_map != null)
                {
                    _map.MyLocationEnabled = _myLocationEnabled;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is only attached in OnMapReady, so it only needs removing once a map
            // exists.
            if (disposing && _map != null)
            {
                _map.InfoWindowClick -= OnInfoWindowClick;
            }

            base.Dispose(disposing);
        }

        private void Init(Context context)
        {
            _markerRestaurantMap = new Dictionary<string, int>();
            var inflater = LayoutInflater.From(context);
            inflater.Inflate(Resource.Layout.Control_OloMap, this, true);
            // Each control adds its own fragment into the container whose id is this view's Id.
            // The view therefore needs an id, and its Context must be a FragmentActivity. Commit
            // schedules the transaction rather than running it at once.
            var supportMapFragment = new SupportMapFragment();

            (Context as FragmentActivity).SupportFragmentManager
                .BeginTransaction()
                .Add(Id, supportMapFragment)
                .Commit();

            _markerPopupAdapter = new OloMapMarkerPopupAdapter(inflater);

            // The map arrives later through OnMapReady. Until then _map is null and UpdateMap
            // returns early.
            supportMapFragment.GetMapAsync(this);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            _map = googleMap;
            // The adapter supplies the popup contents shown when a marker is tapped or opened.
            _map.SetInfoWindowAdapter(_markerPopupAdapter);
            _map.InfoWindowClick += OnInfoWindowClick;
            _map.MyLocationEnabled = _myLocationEnabled;
            // This draws any restaurants that were set before the map was ready.
            UpdateMap();
        }

        public void SelectRestaurant(Marker marker)
        {
            var markerId = marker.Id;
            // The marker must come from the latest UpdateMap; an id that is not in the dictionary
            // makes the indexer throw.
            var index = _markerRestaurantMap[markerId];
            var restaurant = _restaurants?.ElementAt(index);

            if (restaurant != null)
            {
               // Command.Execute runs on a thread-pool thread rather than the UI thread.
               Task.Run(() => { Command.Execute(restaurant); });
            }
        }

        private void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            SelectRestaurant(e.Marker);
        }

        internal void UpdateMap()
        {
            if (_map == null)
            {
                return;
            }

            // Markers and the id map are cleared together, so ids from an earlier draw never point
            // at new indices.
            _map.Clear();
            _markerRestaurantMap.Clear();

            var restaurants = _restaurants?.ToArray();
            if (restaurants == null)
            {
                return;
            }

            // Index i is the same position that ElementAt looks up on _restaurants later, so the
            // list order must stay stable between draws.
            for (var i = 0; i < restaurants.Count(); i++)
            {
                var restaurant = restaurants[i];
                var markerOption = new MarkerOptions();
                var latlng = new LatLng(restaurant.Latitude, restaurant.Longitude);
                markerOption.SetPosition(latlng);
                markerOption.SetTitle(restaurant.Name);
                markerOption.SetSnippet(restaurant.StreetAddress);

                var marker = _map.AddMarker(markerOption);
                _markerRestaurantMap.Add(marker.Id, i);

                // Only the first restaurant gets its popup opened, and the camera jumps there at
                // zoom level 11 without animating.
                if (i == 0)
                {
                    ShowInfoWindow(marker, false);
                    _map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(latlng, 11));
                }
            }
        }

        private void ShowInfoWindow(Marker marker, bool moveCamera = true)
        {
            marker.ShowInfoWindow();

            if (!moveCamera)
            {
                return;
            }

            // When moveCamera is true, the camera animates to the marker's restaurant, found
            // through the same id-to-index lookup.
            var restaurant = _restaurants?.ElementAt(_markerRestaurantMap[marker.Id]);

            if (restaurant != null)
            {
                var location = new LatLng(restaurant.Latitude, restaurant.Longitude);
                _map.AnimateCamera(CameraUpdateFactory.NewLatLng(location));
                Invalidate();
            }
        }
    }
}
