// Stand-in for the Droid part of MvvmCross 5's Location plugin: the device's location.
using System;
using Android.Content;
using Android.Locations;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Location.Droid
{
    using Location = Android.Locations.Location;

    /// <summary>
    /// Starts and stops Android location updates and turns each reported location into an
    /// MvxGeoLocation.
    /// </summary>
    public class MvxAndroidLocationWatcher : MvxLocationWatcher
    {
        private LocationManager _locationManager;
        private Listener _listener;

        protected override void PlatformSpecificStart(MvxLocationOptions options)
        {
            var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
            _locationManager = (LocationManager)context.GetSystemService(Context.LocationService);
            if (_locationManager == null)
            {
                SendError(new MvxLocationError(MvxLocationErrorCode.ServiceUnavailable));
                return;
            }

            _listener = new Listener(this);
            // Fine accuracy maps straight to the GPS provider, and anything else to the network
            // provider. The library's Droid plugin instead asks the location manager for the best
            // enabled provider that matches its accuracy criteria.
            var provider = options.Accuracy == MvxLocationAccuracy.Fine ? LocationManager.GpsProvider : LocationManager.NetworkProvider;
            _locationManager.RequestLocationUpdates(provider, (long)options.TimeBetweenUpdates.TotalMilliseconds, options.MovementThresholdInM, _listener);
            var lastKnown = _locationManager.GetLastKnownLocation(provider);
            if (lastKnown != null)
            {
                LastSeenLocation = ToGeoLocation(lastKnown);
            }
        }

        protected override void PlatformSpecificStop()
        {
            if (_locationManager != null && _listener != null)
            {
                _locationManager.RemoveUpdates(_listener);
            }

            _listener = null;
            _locationManager = null;
        }

        private static MvxGeoLocation ToGeoLocation(Location location)
        {
            return new MvxGeoLocation
            {
                Coordinates = new MvxCoordinates
                {
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Accuracy = location.HasAccuracy ? location.Accuracy : (double?)null
                },
                Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(location.Time)
            };
        }

        private sealed class Listener : Java.Lang.Object, ILocationListener
        {
            private readonly MvxAndroidLocationWatcher _owner;

            public Listener(MvxAndroidLocationWatcher owner) => _owner = owner;

            public void OnLocationChanged(Location location) => _owner.SendLocation(ToGeoLocation(location));
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.RegisterSingleton<IMvxLocationWatcher>(new MvxAndroidLocationWatcher());
    }
}
