// Stand-in for Plugin.Geolocator: the position is the phone's fix (Handset.Latitude/Longitude).
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using ZalbeRio.Stubs;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        /// <summary>
        /// The timeout is ignored and the answer comes at once, whereas the real plugin waits up to
        /// that long for a fix.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            if (!Handset.Latitude.HasValue || !Handset.Longitude.HasValue)
            {
                return Task.FromException<Position>(new GeolocationException(GeolocationError.PositionUnavailable));
            }

            return Task.FromResult(new Position(Handset.Latitude.Value, Handset.Longitude.Value));
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public enum GeolocationError
    {
        PositionUnavailable
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error)
            : base("A geolocation error occurred: " + error)
        {
            this.Error = error;
        }

        public GeolocationError Error { get; }
    }
}
