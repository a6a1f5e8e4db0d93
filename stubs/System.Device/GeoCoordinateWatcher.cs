// Stand-in for the location part of .NET Framework's System.Device assembly, which Mono doesn't have.
// It wraps the Windows location service, which doesn't exist here. 020 RalteVel's
// PrilelixManagedGPSLocator starts a GeoCoordinateWatcher with TryStart, listens to StatusChanged and
// PositionChanged, and reads Position.Location (IsUnknown, Latitude, Longitude) and Status. Written
// from those calls: this machine has no location provider, so starting the watcher reports Disabled
// and the position stays unknown.
using System;

namespace System.Device.Location
{
    public enum GeoPositionStatus
    {
        Ready,
        Initializing,
        NoData,
        Disabled
    }

    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        public GeoCoordinate()
        {
            Latitude = double.NaN;
            Longitude = double.NaN;
        }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location)
        {
            Location = location;
        }

        public T Location { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        public GeoPositionStatus Status { get; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; }
    }

    public class GeoCoordinateWatcher
    {
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public GeoPositionStatus Status { get; private set; } = GeoPositionStatus.NoData;
        public GeoPosition<GeoCoordinate> Position { get; } = new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown);

        /// <summary>
        /// No location provider answers here: the watcher turns Disabled and doesn't start.
        /// </summary>
        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            Status = GeoPositionStatus.Disabled;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(Status));
            return false;
        }
    }
}
