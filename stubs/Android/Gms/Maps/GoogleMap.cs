// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): GoogleMap.
// Keeps markers, the camera and the my-location layer; no tiles are drawn. The camera moves at once (no animation)
// and raises CameraChange. The screen size (px) and density are set by the host; the host methods at the end play
// what a person does on the map.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.Locations;

namespace Android.Gms.Maps
{
    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeHybrid = 4;

        private readonly List<Marker> _markers = new List<Marker>();
        private int _nextMarkerId;
        private ILocationSource _locationSource;
        private bool _myLocationEnabled;

        public GoogleMap()
        {
            CameraPosition = new CameraPosition(new LatLng(0, 0), MinZoomLevel, 0, 0);
        }

        public event EventHandler<CameraChangeEventArgs> CameraChange;

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public event EventHandler<MapClickEventArgs> MapClick;

        public event EventHandler<MyLocationButtonClickEventArgs> MyLocationButtonClick;

        public float MaxZoomLevel => 21f;

        public float MinZoomLevel => 2f;

        public CameraPosition CameraPosition { get; private set; }

        public int MapType { get; set; } = MapTypeNormal;

        public UiSettings UiSettings { get; } = new UiSettings();

        public Projection Projection => new Projection(CameraPosition, ScreenWidth, ScreenHeight, ScreenDensity);

        public bool MyLocationEnabled
        {
            get => _myLocationEnabled;
            set
            {
                if (value == _myLocationEnabled) return;
                _myLocationEnabled = value;
                if (value) _locationSource?.Activate(new LocationListener());
                else _locationSource?.Deactivate();
            }
        }

        public void SetLocationSource(ILocationSource source)
        {
            if (_myLocationEnabled) _locationSource?.Deactivate();
            _locationSource = source;
            if (_myLocationEnabled) source?.Activate(new LocationListener());
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + _nextMarkerId++, options);
            _markers.Add(marker);
            return marker;
        }

        public void Clear()
        {
            _markers.Clear();
        }

        internal void RemoveMarker(Marker marker)
        {
            _markers.Remove(marker);
        }

        public void MoveCamera(CameraUpdate update)
        {
            var camera = update.Apply(this);
            var zoom = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, camera.Zoom));
            var target = new LatLng(Math.Max(-85.0511, Math.Min(85.0511, camera.Target.Latitude)), camera.Target.Longitude);
            CameraPosition = new CameraPosition(target, zoom, camera.Tilt, camera.Bearing);
            CameraChange?.Invoke(this, new CameraChangeEventArgs(CameraPosition));
        }

        public void AnimateCamera(CameraUpdate update)
        {
            MoveCamera(update);
        }

        // ---- Host side: the map's screen and what a person does on it. ----

        public int ScreenWidth { get; set; } = 1080;

        public int ScreenHeight { get; set; } = 1920;

        public float ScreenDensity { get; set; } = 3f;

        public IReadOnlyList<Marker> Markers => _markers;

        // A tap on a marker; unhandled, the camera centres on it as the real map does.
        public bool TapMarker(Marker marker)
        {
            if (!_markers.Contains(marker) || !marker.Visible) return false;
            var args = new MarkerClickEventArgs(true, marker);
            MarkerClick?.Invoke(this, args);
            if (!args.Handled) AnimateCamera(CameraUpdateFactory.NewLatLng(marker.Position));
            return true;
        }

        // A tap on the map away from its markers.
        public void TapMap()
        {
            MapClick?.Invoke(this, new MapClickEventArgs());
        }

        // A press of the my-location button, which the map shows only while the my-location layer is on.
        public bool PressMyLocationButton()
        {
            if (!_myLocationEnabled) return false;
            MyLocationButtonClick?.Invoke(this, new MyLocationButtonClickEventArgs());
            return true;
        }

        private sealed class LocationListener : Java.Lang.Object, ILocationSourceOnLocationChangedListener
        {
            public void OnLocationChanged(Location location) { }
        }

        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position)
            {
                Position = position;
            }

            public CameraPosition Position { get; }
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

        public class MapClickEventArgs : EventArgs { }

        public class MyLocationButtonClickEventArgs : EventArgs { }
    }
}
