/*
 * Feeds raw GPS-provider fixes to a Google Maps location layer. The map calls Activate with its
 * listener, which starts updates at the finest rate (0 ms, 0 m); each fix is then forwarded
 * unchanged, and Deactivate stops the updates. The provider-state callbacks do nothing.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Compass.SpeedLimit.Core.Interfaces;
using Java.Lang;

namespace Compass.SpeedLimit.Droid.Core.Map.Extra
{
    public class GpsSource : Object, ILocationSource, ILocationListener
    {
        private ILocationSourceOnLocationChangedListener _listener;
        private readonly LocationManager _locationManager;

        public GpsSource(Context context, IPmsLog logger)
        {
            // The result is null if the service is not a LocationManager. In that case Activate
            // and Deactivate do nothing because of the null-conditional calls.
            _locationManager = context.GetSystemService(Context.LocationService) as LocationManager;
        }

        public void Activate(ILocationSourceOnLocationChangedListener listener)
        {
            _listener = listener;
            _locationManager?.RequestLocationUpdates(
                LocationManager.GpsProvider,
                0,
                0,
                this);
        }

        public void Deactivate()
        {
            _locationManager?.RemoveUpdates(this);
        }

        public void OnLocationChanged(Location location)
        {
            _listener?.OnLocationChanged(location);
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }
    }
}
