/*
 * Group projects each item once into world dp and buckets the indices into square cells one radius
 * wide. It then walks the items in order: each ungrouped item opens a cluster and takes every
 * ungrouped item within the radius from its own cell and the eight around it. Each item lands in
 * exactly one cluster, and an empty input gives an empty list.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Compass.SpeedLimits.MapUtils.Clustering
{
    /// <summary>
    /// Groups items lying within a distance (dp on screen at a zoom) of a still ungrouped item, in the order given.
    /// Positions go to Web-Mercator world dp (256 dp wide at zoom 0); a grid of that distance finds the neighbours.
    /// </summary>
    public static class DistanceClustering
    {
        public static List<ICluster<IClusterItem>> Group(IList<IClusterItem> items, float zoom, double maxDistanceDp)
        {
            // World width in dp doubles with each zoom level: 256 at zoom 0, 1024 at zoom 2.
            var worldSize = 256 * Math.Pow(2, zoom);
            var points = new (double X, double Y)[items.Count];
            var grid = new Dictionary<(long, long), List<int>>();
            for (var i = 0; i < items.Count; i++)
            {
                points[i] = ToWorld(items[i].Position, worldSize);
                var cell = CellOf(points[i], maxDistanceDp);
                if (!grid.TryGetValue(cell, out var members)) grid[cell] = members = new List<int>();
                members.Add(i);
            }

            var grouped = new bool[items.Count];
            var clusters = new List<ICluster<IClusterItem>>();
            for (var i = 0; i < items.Count; i++)
            {
                if (grouped[i]) continue;
                var clusterItems = new List<IClusterItem>();
                // Cells are as wide as the radius, so any point within it lies in the same cell or
                // an adjacent one. Example with radius 100: (250,30) falls in cell (2,0) and
                // (190,60) in cell (1,0). They are about 67 apart, so they group.
                var (cellX, cellY) = CellOf(points[i], maxDistanceDp);
                for (var dx = -1; dx <= 1; dx++)
                for (var dy = -1; dy <= 1; dy++)
                {
                    if (!grid.TryGetValue((cellX + dx, cellY + dy), out var members)) continue;
                    foreach (var j in members)
                    {
                        // Distance is measured from item i only, not chained: an item near a
                        // member but beyond the radius from i is left for a later cluster. Item i
                        // matches itself at distance 0.
                        if (grouped[j] || Distance(points[i], points[j]) > maxDistanceDp) continue;
                        grouped[j] = true;
                        clusterItems.Add(items[j]);
                    }
                }
                clusters.Add(new StaticCluster(clusterItems));
            }
            return clusters;
        }

        private static (double X, double Y) ToWorld(LatLng position, double worldSize)
        {
            // The clamp keeps the log finite at the poles.
            var sin = Math.Max(-0.9999, Math.Min(0.9999, Math.Sin(position.Latitude * Math.PI / 180)));
            var y = 0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI);
            // Example at zoom 0: latitude 0 and longitude 0 give sin 0 and y 0.5, so the point is
            // (128,128).
            return ((position.Longitude + 180) / 360 * worldSize, y * worldSize);
        }

        private static (long, long) CellOf((double X, double Y) point, double size) =>
            ((long)Math.Floor(point.X / size), (long)Math.Floor(point.Y / size));

        private static double Distance((double X, double Y) a, (double X, double Y) b) =>
            Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }
}
