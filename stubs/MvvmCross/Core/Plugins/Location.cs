// Stand-in for MvvmCross 5's Location plugin, portable part (MvvmCross.Plugins.Location): coordinates, options and the location watcher base.
using System;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Location
{
    public class MvxCoordinates
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public double? Accuracy { get; set; }

        public double? AltitudeAccuracy { get; set; }

        public double? Heading { get; set; }

        public double? HeadingAccuracy { get; set; }

        public double? Speed { get; set; }
    }

    public class MvxGeoLocation
    {
        public MvxGeoLocation()
        {
            Coordinates = new MvxCoordinates();
        }

        public MvxCoordinates Coordinates { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public enum MvxLocationAccuracy
    {
        Fine,
        Coarse
    }

    public enum MvxLocationTrackingMode
    {
        Foreground,
        Background
    }

    public class MvxLocationOptions
    {
        public MvxLocationAccuracy Accuracy { get; set; } = MvxLocationAccuracy.Fine;

        public TimeSpan TimeBetweenUpdates { get; set; } = TimeSpan.Zero;

        public int MovementThresholdInM { get; set; }

        public MvxLocationTrackingMode TrackingMode { get; set; } = MvxLocationTrackingMode.Foreground;
    }

    public enum MvxLocationErrorCode
    {
        ServiceUnavailable,
        PermissionDenied,
        PositionUnavailable,
        Timeout,
        Network,
        Canceled
    }

    public class MvxLocationError
    {
        public MvxLocationError(MvxLocationErrorCode code)
        {
            Code = code;
        }

        public MvxLocationErrorCode Code { get; }
    }

    public enum MvxLocationPermission
    {
        Unknown,
        Denied,
        Granted
    }

    public interface IMvxLocationWatcher
    {
        void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error);

        void Stop();

        bool Started { get; }

        MvxGeoLocation CurrentLocation { get; }

        MvxGeoLocation LastSeenLocation { get; }

        event EventHandler<MvxValueEventArgs<MvxLocationPermission>> OnPermissionChanged;
    }

    /// <summary>
    /// Watcher base: keeps the callbacks and last locations; the platform part starts/stops updates and calls
    /// SendLocation / SendError.
    /// </summary>
    public abstract class MvxLocationWatcher : IMvxLocationWatcher
    {
        private readonly object _lock = new object();
        private Action<MvxGeoLocation> _locationCallback;
        private Action<MvxLocationError> _errorCallback;

        public event EventHandler<MvxValueEventArgs<MvxLocationPermission>> OnPermissionChanged;

        public bool Started { get; private set; }

        public MvxGeoLocation CurrentLocation { get; protected set; }

        public MvxGeoLocation LastSeenLocation { get; protected set; }

        public void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error)
        {
            lock (_lock)
            {
                _locationCallback = success;
                _errorCallback = error;
                if (Started)
                {
                    return;
                }

                Started = true;
            }

            PlatformSpecificStart(options ?? new MvxLocationOptions());
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (!Started)
                {
                    return;
                }

                Started = false;
                _locationCallback = null;
                _errorCallback = null;
            }

            PlatformSpecificStop();
        }

        protected abstract void PlatformSpecificStart(MvxLocationOptions options);

        protected abstract void PlatformSpecificStop();

        protected virtual void SendLocation(MvxGeoLocation location)
        {
            Action<MvxGeoLocation> callback;
            lock (_lock)
            {
                CurrentLocation = location;
                LastSeenLocation = location;
                callback = _locationCallback;
            }

            callback?.Invoke(location);
        }

        protected virtual void SendError(MvxLocationError error)
        {
            Action<MvxLocationError> callback;
            lock (_lock)
            {
                callback = _errorCallback;
            }

            if (callback != null)
            {
                callback(error);
            }
            else
            {
                Mvx.Warning("Location error {0} with no handler", error.Code);
            }
        }

        protected void FirePermissionChanged(MvxLocationPermission permission)
        {
            OnPermissionChanged?.Invoke(this, new MvxValueEventArgs<MvxLocationPermission>(permission));
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (Mvx.TryResolve<IMvxPluginManager>(out var manager))
            {
                manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
            }
        }
    }
}
