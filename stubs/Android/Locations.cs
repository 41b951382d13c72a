// Stand-in for Android's Android.Locations and Android.Bluetooth namespaces, as the app calls them.
// The device delivers GPS fixes and provider changes to the registered listeners.
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1 }

    public enum GpsEvent { Stopped = 2 }

    public class Location : Java.Lang.Object
    {
        /// <summary>
        /// The provider is dropped here, while Android's Location keeps it.
        /// </summary>
        public Location(string provider) { }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
    }

    public sealed class GpsStatus : Java.Lang.Object
    {
        public interface IListener
        {
            void OnGpsStatusChanged([GeneratedEnum] GpsEvent e);
        }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();
        internal readonly List<ILocationListener> Listeners = new List<ILocationListener>();
        internal bool GpsEnabled = true;

        /// <summary>
        /// Only "gps" can be enabled here; Android may also enable other providers.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider && GpsEnabled;

        /// <summary>
        /// The provider, minimum time and distance are ignored here, and a listener already
        /// registered is not added twice.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (Listeners) if (!Listeners.Contains(listener)) Listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (Listeners) Listeners.Remove(listener);
        }
    }
}

namespace Android.Bluetooth
{
    public class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionAclConnected = "android.bluetooth.device.action.ACL_CONNECTED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string name) { Name = name; }

        public string Name { get; }
    }
}
