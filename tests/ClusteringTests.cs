using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Droid.Core.Map.Model;
using Compass.SpeedLimits.MapUtils.Clustering;
using Xunit;

namespace SpeedLimit.Tests
{
    public class ClusteringTests : ClusterManager.IOnClusterClickListener, ClusterManager.IOnClusterItemClickListener
    {
        private readonly List<string> _clicks = new List<string>();
        private readonly GoogleMap _map = new GoogleMap();
        private readonly ClusterManager _manager;

        public ClusteringTests()
        {
            _manager = new ClusterManager(null, _map);
            _manager.SetOnClusterClickListener(this);
            _manager.SetOnClusterItemClickListener(this);
            _manager.AddItems(new IClusterItem[]
            {
                Item(53.3498, -6.2603), Item(53.3500, -6.2600), Item(53.3502, -6.2606), Item(52.6680, -8.6305)
            });
        }

        private static SignClusterItem Item(double latitude, double longitude) =>
            new SignClusterItem(new Sign { Latitude = latitude, Longitude = longitude, MaximumSpeedId1 = 50 }, "50");

        public bool OnClusterClick(ICluster<IClusterItem> cluster) { _clicks.Add("cluster " + cluster.Size); return true; }

        public bool OnClusterItemClick(IClusterItem item) { _clicks.Add("item"); return true; }

        private void ClusterAt(float zoom)
        {
            _map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(53.35, -6.26), zoom));
            _manager.Cluster();
        }

        [Fact]
        public void CloseItemsBecomeOneClusterUntilZoomedIn()
        {
            ClusterAt(8);
            Assert.Equal(2, _map.Markers.Count);

            _map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(53.35, -6.26), 19));
            _manager.OnCameraChange(_map.CameraPosition);
            Assert.Equal(4, _map.Markers.Count);
        }

        [Fact]
        public void MarkerClicksReachTheirOwnListener()
        {
            ClusterAt(8);
            var cluster = _map.Markers.Single(m => _manager.OnMarkerClick(m) && _clicks.Last() == "cluster 3");
            var single = _map.Markers.Single(m => m != cluster);
            _manager.OnMarkerClick(single);
            Assert.Equal("item", _clicks.Last());
        }
    }
}
