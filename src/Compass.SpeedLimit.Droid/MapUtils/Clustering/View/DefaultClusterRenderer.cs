/*
 * Render clears all markers and marker-id lookups left from the previous call. It then adds one
 * marker per cluster, or one per member item, and records each marker's Id so GetCluster and
 * GetClusterItem can map a clicked marker back. Subclasses shape markers through the virtual
 * hooks. The OnBefore hooks edit MarkerOptions before the marker is added, and the Rendered hooks
 * receive the added Marker.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace Compass.SpeedLimits.MapUtils.Clustering.View
{
    /// <summary>
    /// Puts the clusters on the map: one marker for a cluster of at least MinClusterSize items (below the map's
    /// maximum zoom), one marker per item otherwise. Each render replaces the markers of the previous one.
    /// </summary>
    public class DefaultClusterRenderer
    {
        /// <summary>
        /// A cluster with a single item is drawn as that item's own marker.
        /// </summary>
        protected const int MinClusterSize = 2;

        private readonly GoogleMap _map;
        /// <summary>
        /// Both lookups hold only markers from the latest Render, so a marker from an earlier
        /// render resolves to null.
        /// </summary>
        private readonly Dictionary<string, ICluster<IClusterItem>> _clusterByMarkerId = new Dictionary<string, ICluster<IClusterItem>>();
        private readonly Dictionary<string, IClusterItem> _itemByMarkerId = new Dictionary<string, IClusterItem>();
        private readonly List<Marker> _markers = new List<Marker>();

        public DefaultClusterRenderer(Context context, GoogleMap map, ClusterManager clusterManager)
        {
            _map = map;
        }

        public ICluster<IClusterItem> GetCluster(Marker marker) =>
            _clusterByMarkerId.TryGetValue(marker.Id, out var cluster) ? cluster : null;

        public IClusterItem GetClusterItem(Marker marker) =>
            _itemByMarkerId.TryGetValue(marker.Id, out var item) ? item : null;

        internal void Render(IList<ICluster<IClusterItem>> clusters)
        {
            // Old markers are removed from the map and the lookups emptied first, so ids from the
            // last render no longer resolve.
            foreach (var marker in _markers) marker.Remove();
            _markers.Clear();
            _clusterByMarkerId.Clear();
            _itemByMarkerId.Clear();

            foreach (var cluster in clusters)
            {
                if (ShouldRenderAsCluster(cluster))
                {
                    var options = new MarkerOptions().SetPosition(cluster.Position);
                    OnBeforeClusterRendered(cluster, options);
                    var marker = AddMarker(options);
                    _clusterByMarkerId[marker.Id] = cluster;
                    OnClusterRendered(cluster, marker);
                    continue;
                }

                foreach (var item in cluster.Items)
                {
                    var options = new MarkerOptions().SetPosition(item.Position);
                    OnBeforeClusterItemRendered(item, options);
                    var marker = AddMarker(options);
                    _itemByMarkerId[marker.Id] = item;
                    OnClusterItemRendered(item, marker);
                }
            }
        }

        protected virtual bool ShouldRenderAsCluster(ICluster<IClusterItem> cluster) =>
            cluster.Size >= MinClusterSize && _map.CameraPosition.Zoom < _map.MaxZoomLevel;

        protected virtual void OnBeforeClusterItemRendered(IClusterItem item, MarkerOptions markerOptions)
        {
        }

        protected virtual void OnBeforeClusterRendered(ICluster<IClusterItem> cluster, MarkerOptions markerOptions)
        {
            // Uses the default pin, with the member count as its title.
            markerOptions.SetIcon(BitmapDescriptorFactory.DefaultMarker());
            markerOptions.SetTitle(cluster.Size.ToString());
        }

        protected virtual void OnClusterItemRendered(IClusterItem clusterItem, Marker marker)
        {
        }

        protected virtual void OnClusterRendered(ICluster<IClusterItem> cluster, Marker marker)
        {
        }

        private Marker AddMarker(MarkerOptions options)
        {
            var marker = _map.AddMarker(options);
            // Tracked so the next Render can remove it.
            _markers.Add(marker);
            return marker;
        }
    }
}
