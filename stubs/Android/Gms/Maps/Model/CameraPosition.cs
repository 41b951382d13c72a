// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): CameraPosition.
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public sealed class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Unlike the Maps library's, this checks no tilt range and leaves bearing unnormalized.
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "CameraPosition{{target={0}, zoom={1}, tilt={2}, bearing={3}}}", Target, Zoom, Tilt, Bearing);
    }
}
