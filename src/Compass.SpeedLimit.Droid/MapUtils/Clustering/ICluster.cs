/*
 * Shape of a group of map items: its marker position, members and count.
 */
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Compass.SpeedLimits.MapUtils.Clustering
{
    public interface ICluster<T> where T : IClusterItem
    {
        LatLng Position { get; }

        ICollection<T> Items { get; }

        int Size { get; }
    }
}
