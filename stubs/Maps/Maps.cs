// Stand-in for Xamarin.Forms.Maps: a map view that keeps its pins and region, and a geocoder that asks the server stand-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZalbeRio.Stubs;

namespace Xamarin.Forms.Maps
{
    public struct Position : IEquatable<Position>
    {
        /// <summary>
        /// Keeps both values as given, where Xamarin.Forms clamps latitude to -90 to 90 and
        /// longitude to -180 to 180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public static bool operator ==(Position left, Position right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Position left, Position right)
        {
            return !left.Equals(right);
        }

        public bool Equals(Position other)
        {
            return this.Latitude.Equals(other.Latitude) && this.Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj)
        {
            return obj is Position other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return (this.Latitude.GetHashCode() * 397) ^ this.Longitude.GetHashCode();
        }
    }

    public struct Distance
    {
        private Distance(double meters)
        {
            this.Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * 1609.344);
        }
    }

    public sealed class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            this.Center = center;
            this.Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }

    public enum PinType
    {
        Place,
        SavedPin
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public bool IsShowingUser
        {
            get { return (bool)this.GetValue(IsShowingUserProperty); }
            set { this.SetValue(IsShowingUserProperty, value); }
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        /// <summary>The region last moved to; null until the first MoveToRegion.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Sets VisibleRegion at once and accepts null. In Xamarin.Forms a null span throws
        /// ArgumentNullException, and VisibleRegion changes only when the platform map reports its
        /// move.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            this.VisibleRegion = mapSpan;
        }
    }

    public class Geocoder
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Asks GET {Handset.ServerUri}geocode?address=...; no positions on any failure.</summary>
        public async Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address)
        {
            try
            {
                var text = await Http.GetStringAsync(Handset.ServerUri.TrimEnd('/') + "/geocode?address=" + Uri.EscapeDataString(address ?? string.Empty)).ConfigureAwait(false);
                return JArray.Parse(text)
                    .Select(p => new Position((double)p["Latitude"], (double)p["Longitude"]))
                    .ToList();
            }
            catch (Exception)
            {
                return Enumerable.Empty<Position>();
            }
        }
    }
}
