// Stand-in for MvvmCross 5's Location plugin, portable part (MvvmCross.Plugins.Location): coordinates, options and the location watcher base.
using System;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Location
{
    public class MvxCoordinates
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Accuracy { get; set; }
    }

    public class MvxGeoLocation
    {
        public MvxCoordinates Coordinates { get; set; } = new MvxCoordinates();

        public DateTimeOffset Timestamp { get; set; }
    }

    /// <summary>
    /// This stub has only Fine; MvvmCross also has Coarse.
    /// </summary>
    public enum MvxLocationAccuracy
    {
        Fine
    }

    public class MvxLocationOptions
    {
        public MvxLocationAccuracy Accuracy { get; set; }

        public TimeSpan TimeBetweenUpdates { get; set; }

        public int MovementThresholdInM { get; set; }
    }

    /// <summary>
    /// This stub has only ServiceUnavailable; MvvmCross also has codes such as PermissionDenied,
    /// PositionUnavailable and Timeout.
    /// </summary>
    public enum MvxLocationErrorCode
    {
        ServiceUnavailable
    }

    public class MvxLocationError
    {
        public MvxLocationError(MvxLocationErrorCode code) => Code = code;

        public MvxLocationErrorCode Code { get; }
    }

    public interface IMvxLocationWatcher
    {
        bool Started { get; }

        MvxGeoLocation CurrentLocation { get; }

        MvxGeoLocation LastSeenLocation { get; }

        void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error);

        void Stop();
    }

    // The platform part starts and stops updates and reports through SendLocation / SendError.
    public abstract class MvxLocationWatcher : IMvxLocationWatcher
    {
        private Action<MvxGeoLocation> _success;
        private Action<MvxLocationError> _error;

        public bool Started { get; private set; }

        public MvxGeoLocation CurrentLocation { get; protected set; }

        public MvxGeoLocation LastSeenLocation { get; protected set; }

        public void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error)
        {
            _success = success;
            _error = error;
            // Calling Start again while started only swaps the callbacks here. MvvmCross throws
            // when the watcher is started twice.
            if (!Started)
            {
                Started = true;
                PlatformSpecificStart(options ?? new MvxLocationOptions());
            }
        }

        public void Stop()
        {
            if (Started)
            {
                Started = false;
                _success = null;
                _error = null;
                PlatformSpecificStop();
            }
        }

        protected abstract void PlatformSpecificStart(MvxLocationOptions options);

        protected abstract void PlatformSpecificStop();

        protected void SendLocation(MvxGeoLocation location)
        {
            CurrentLocation = LastSeenLocation = location;
            _success?.Invoke(location);
        }

        protected void SendError(MvxLocationError error) => _error?.Invoke(error);
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() => Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
    }
}
