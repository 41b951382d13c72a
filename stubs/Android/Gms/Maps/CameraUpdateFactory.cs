// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): CameraUpdate and CameraUpdateFactory.
using System;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public sealed class CameraUpdate : Java.Lang.Object
    {
        private readonly Func<GoogleMap, CameraPosition> _apply;

        internal CameraUpdate(Func<GoogleMap, CameraPosition> apply)
        {
            _apply = apply;
        }

        internal CameraPosition Apply(GoogleMap map) => _apply(map);
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) =>
            new CameraUpdate(map => With(map.CameraPosition, latLng, map.CameraPosition.Zoom));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) =>
            new CameraUpdate(map => With(map.CameraPosition, latLng, zoom));

        // The largest zoom that shows the bounds inside the screen less the padding (px) on each side.
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(map =>
        {
            var west = Projection.WorldX(bounds.Southwest.Longitude);
            var spanX = Projection.WorldX(bounds.Northeast.Longitude) - west;
            if (spanX < 0) spanX += 1;
            var north = Projection.WorldY(bounds.Northeast.Latitude);
            var spanY = Projection.WorldY(bounds.Southwest.Latitude) - north;
            // Applies whatever the map's size; the real update throws IllegalStateException before
            // the map has been laid out.
            var tile = 256 * map.ScreenDensity;
            var fit = Math.Min((map.ScreenWidth - 2 * padding) / (spanX * tile), (map.ScreenHeight - 2 * padding) / (spanY * tile));
            var zoom = double.IsInfinity(fit) ? map.MaxZoomLevel : (float)Math.Log(fit, 2);
            var target = new LatLng(Projection.LatitudeOf(north + spanY / 2), (west + spanX / 2) * 360 - 180);
            return With(map.CameraPosition, target, (float)zoom);
        });

        public static CameraUpdate ZoomBy(float amount) =>
            new CameraUpdate(map => With(map.CameraPosition, map.CameraPosition.Target, map.CameraPosition.Zoom + amount));

        private static CameraPosition With(CameraPosition camera, LatLng target, float zoom) =>
            new CameraPosition(target, zoom, camera.Tilt, camera.Bearing);
    }
}
