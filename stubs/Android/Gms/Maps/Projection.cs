// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Projection.
// Web-Mercator over the map's screen (px): 256 dp tiles, the camera target at the screen centre; no bearing or tilt.
using System;
using Android.Gms.Maps.Model;
using Android.Graphics;

namespace Android.Gms.Maps
{
    public sealed class Projection : Java.Lang.Object
    {
        private readonly double _centerX, _centerY, _scale;
        private readonly int _width, _height;

        internal Projection(CameraPosition camera, int width, int height, float density)
        {
            _width = width;
            _height = height;
            _centerX = WorldX(camera.Target.Longitude);
            _centerY = WorldY(camera.Target.Latitude);
            _scale = Scale(camera.Zoom, density);
        }

        public VisibleRegion VisibleRegion
        {
            get
            {
                var southwest = FromScreen(0, _height);
                var northeast = FromScreen(_width, 0);
                if (_width >= _scale)
                {
                    southwest = new LatLng(southwest.Latitude, -180);
                    northeast = new LatLng(northeast.Latitude, 180);
                }
                return new VisibleRegion(new LatLngBounds(southwest, northeast));
            }
        }

        public Point ToScreenLocation(LatLng location)
        {
            var dx = WorldX(location.Longitude) - _centerX;
            dx -= Math.Round(dx);
            var dy = WorldY(location.Latitude) - _centerY;
            return new Point((int)Math.Round(_width / 2.0 + dx * _scale), (int)Math.Round(_height / 2.0 + dy * _scale));
        }

        public LatLng FromScreenLocation(Point point) => FromScreen(point.X, point.Y);

        internal LatLng FromScreen(double x, double y)
        {
            var worldX = _centerX + (x - _width / 2.0) / _scale;
            var worldY = Math.Max(0, Math.Min(1, _centerY + (y - _height / 2.0) / _scale));
            return new LatLng(LatitudeOf(worldY), worldX * 360 - 180);
        }

        // World coordinates in [0, 1): x grows east, y grows south.
        internal static double WorldX(double longitude) => (longitude + 180) / 360;

        internal static double WorldY(double latitude)
        {
            var sin = Math.Max(-0.9999, Math.Min(0.9999, Math.Sin(latitude * Math.PI / 180)));
            return 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI);
        }

        internal static double LatitudeOf(double worldY) => 90 - 360 * Math.Atan(Math.Exp((worldY - 0.5) * 2 * Math.PI)) / Math.PI;

        // Pixels per world width at a zoom.
        internal static double Scale(float zoom, float density) => 256 * density * Math.Pow(2, zoom);
    }
}
