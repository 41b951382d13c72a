/*
 * Anything placed on the map for clustering exposes its position.
 */
using Android.Gms.Maps.Model;

namespace Compass.SpeedLimits.MapUtils.Clustering
{
    public interface IClusterItem
    {
        LatLng Position { get; }
    }
}
