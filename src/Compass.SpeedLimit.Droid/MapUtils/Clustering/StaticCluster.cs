/*
 * Position is the plain mean of the members' latitudes and longitudes, fixed at construction. An
 * empty collection makes Average throw, but DistanceClustering.Group always passes at least one
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;

namespace Compass.SpeedLimits.MapUtils.Clustering
{
    /// <summary>A fixed group of items, placed at their centre.</summary>
    public class StaticCluster : ICluster<IClusterItem>
    {
        public StaticCluster(ICollection<IClusterItem> items)
        {
            Items = items;
            Position = new LatLng(items.Average(item => item.Position.Latitude), items.Average(item => item.Position.Longitude));
        }

        public LatLng Position { get; }

        public ICollection<IClusterItem> Items { get; }

        public int Size => Items.Count;
    }
}
