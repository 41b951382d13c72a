/*
 * Holds the items for one GoogleMap and regroups them when the camera's zoom changes. Cluster
 * reads the zoom, groups the items with DistanceClustering at MaxDistanceDp and hands the groups
 * to the renderer, which replaces the markers on the map. Adding or clearing items shows only
 * after the next Cluster call. A clicked marker is looked up through the renderer, mapped back to
 * a cluster or an item, and passed to the matching listener.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Compass.SpeedLimits.MapUtils.Clustering.View;

namespace Compass.SpeedLimits.MapUtils.Clustering
{
    /// <summary>
    /// Keeps the items shown on a map, groups those near each other on screen at the camera's zoom and lets the
    /// renderer put one marker per cluster or item. The map's CameraChange and MarkerClick go to OnCameraChange and
    /// OnMarkerClick.
    /// </summary>
    public class ClusterManager
    {
        /// <summary>
        /// Grouping radius in screen dp: at the current zoom, items this close or closer share a
        /// cluster.
        /// </summary>
        public const double MaxDistanceDp = 100;

        private readonly GoogleMap _map;
        private readonly List<IClusterItem> _items = new List<IClusterItem>();
        private DefaultClusterRenderer _renderer;
        private IOnClusterClickListener _clusterClickListener;
        private IOnClusterItemClickListener _clusterItemClickListener;
        /// <summary>
        /// Zoom of the last grouping; it is null before the first Cluster, so the first camera
        /// change always regroups.
        /// </summary>
        private float? _clusteredZoom;

        public ClusterManager(Context context, GoogleMap map)
        {
            _map = map;
            _renderer = new DefaultClusterRenderer(context, map, this);
        }

        public interface IOnClusterClickListener
        {
            bool OnClusterClick(ICluster<IClusterItem> cluster);
        }

        public interface IOnClusterItemClickListener
        {
            bool OnClusterItemClick(IClusterItem item);
        }

        public void SetRenderer(DefaultClusterRenderer renderer)
        {
            // The old renderer gets an empty list so it removes its markers before the new one
            // draws.
            _renderer.Render(new List<ICluster<IClusterItem>>());
            _renderer = renderer;
            Cluster();
        }

        public void SetOnClusterClickListener(IOnClusterClickListener listener)
        {
            _clusterClickListener = listener;
        }

        public void SetOnClusterItemClickListener(IOnClusterItemClickListener listener)
        {
            _clusterItemClickListener = listener;
        }

        public void AddItems(IEnumerable<IClusterItem> items)
        {
            _items.AddRange(items);
        }

        public void ClearItems()
        {
            _items.Clear();
        }

        public void Cluster()
        {
            var zoom = _map.CameraPosition.Zoom;
            _clusteredZoom = zoom;
            _renderer.Render(DistanceClustering.Group(_items, zoom, MaxDistanceDp));
        }

        public void OnCameraChange(CameraPosition position)
        {
            // Grouping depends only on zoom, so a pan that keeps the zoom does not regroup.
            if (_clusteredZoom != position.Zoom) Cluster();
        }

        public bool OnMarkerClick(Marker marker)
        {
            var cluster = _renderer.GetCluster(marker);
            // A marker is checked as a cluster first. With no listener set, the click returns
            // false, meaning it was not consumed.
            if (cluster != null) return _clusterClickListener?.OnClusterClick(cluster) ?? false;
            var item = _renderer.GetClusterItem(marker);
            return item != null && (_clusterItemClickListener?.OnClusterItemClick(item) ?? false);
        }
    }
}
