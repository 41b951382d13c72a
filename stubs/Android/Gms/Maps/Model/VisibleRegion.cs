// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): VisibleRegion (no tilt, so the region is a rectangle).
namespace Android.Gms.Maps.Model
{
    public sealed class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLngBounds latLngBounds)
        {
            LatLngBounds = latLngBounds;
        }

        public LatLngBounds LatLngBounds { get; }
    }
}
