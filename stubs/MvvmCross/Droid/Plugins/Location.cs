// Stand-in for the Droid parts of MvvmCross 5's File, ResourceLoader and Location plugins: the app's files folder, its assets, the device's location.
using System;
using System.IO;
using Android.Content;
using Android.Locations;
using Android.OS;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Location;

namespace MvvmCross.Plugins.File.Droid
{
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
            Mvx.RegisterSingleton<IMvxFileStore>(new MvxIoFileStore(context.FilesDir.AbsolutePath));
        }
    }
}

namespace MvvmCross.Plugins.ResourceLoader.Droid
{
    public class MvxAndroidResourceLoader : MvxResourceLoader
    {
        public override void GetResourceStream(string resourcePath, Action<Stream> streamAction)
        {
            var context = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
            using (var input = context.Assets.Open(resourcePath.TrimStart('/')))
            {
                streamAction(input);
            }
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.RegisterSingleton<IMvxResourceLoader>(new MvxAndroidResourceLoader());
    }
}

namespace MvvmCross.Plugins.Location.Droid
{
    using Location = Android.Locations.Location;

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

            public void OnProviderDisabled(string provider) => _owner.SendError(new MvxLocationError(MvxLocationErrorCode.ServiceUnavailable));

            public void OnProviderEnabled(string provider) { }

            public void OnStatusChanged(string provider, Availability status, Bundle extras) { }
        }
    }

    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.RegisterSingleton<IMvxLocationWatcher>(new MvxAndroidLocationWatcher());
    }
}
