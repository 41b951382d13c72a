// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): ILocationSource, IOnMapReadyCallback.
using Android.Locations;

namespace Android.Gms.Maps
{
    public interface ILocationSource
    {
        void Activate(ILocationSourceOnLocationChangedListener listener);

        void Deactivate();
    }

    public interface ILocationSourceOnLocationChangedListener
    {
        void OnLocationChanged(Location location);
    }

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }
}
