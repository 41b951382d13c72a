// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): LatLngBounds and its Builder.
using System;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        public bool Contains(LatLng point)
        {
            if (point.Latitude < Southwest.Latitude || point.Latitude > Northeast.Latitude) return false;
            return Southwest.Longitude <= Northeast.Longitude
                ? point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude
                : point.Longitude >= Southwest.Longitude || point.Longitude <= Northeast.Longitude;
        }

        public override string ToString() => $"LatLngBounds{{southwest={Southwest}, northeast={Northeast}}}";

        public sealed class Builder : Java.Lang.Object
        {
            private double _south = double.MaxValue, _north = double.MinValue, _west = double.MaxValue, _east = double.MinValue;

            /// <summary>
            /// Takes the plain least and greatest longitude, so the built bounds never cross the
            /// 180th meridian; the Maps library's builder picks the narrower span across it.
            /// </summary>
            public Builder Include(LatLng point)
            {
                _south = Math.Min(_south, point.Latitude);
                _north = Math.Max(_north, point.Latitude);
                _west = Math.Min(_west, point.Longitude);
                _east = Math.Max(_east, point.Longitude);
                return this;
            }

            public LatLngBounds Build()
            {
                if (_south > _north) throw new InvalidOperationException("no included points");
                return new LatLngBounds(new LatLng(_south, _west), new LatLng(_north, _east));
            }
        }
    }
}
