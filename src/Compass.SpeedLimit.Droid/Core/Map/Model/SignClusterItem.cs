/*
 * Wraps a sign entity as a map clustering item. The position is fixed at construction from the
 * sign's latitude and longitude, so later changes to the sign do not move the item; the speed text
 * is kept as given, and the Marker is a settable slot left empty by the constructor.
 */
using Android.Gms.Maps.Model;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimits.MapUtils.Clustering;

namespace Compass.SpeedLimit.Droid.Core.Map.Model
{
    public class SignClusterItem : IClusterItem
    {
        public Entities.Sign SignGlobal { get; }

        public LatLng Position { get; }

        public string SpeedValue { get; }

        public Marker Marker { get; set; }

        public SignClusterItem(Entities.Sign signGlobal, string speed)
        {
            SignGlobal = signGlobal;
            SpeedValue = speed;
            Position = new LatLng(signGlobal.Latitude, signGlobal.Longitude);
        }
    }
}
