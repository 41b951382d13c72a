// Stand-in for the phone's OS (host side of the Android stand-in): the GPS provider switched on or off, a Bluetooth
// device connecting or disconnecting (broadcast to the app's [BroadcastReceiver]s by their [IntentFilter]), and the
// drawable a view shows as its background (the screen names it).
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Views;

namespace Android.Host
{
    public sealed partial class Device
    {
        // on or off: the GPS provider; its listeners hear of the change as Android tells them.
        public void GpsProvider(string state) => Act(() =>
        {
            var manager = LocationManager.Instance;
            manager.GpsEnabled = state switch { "on" => true, "off" => false, _ => throw new ArgumentException("gps on|off") };
            foreach (var listener in LocationListeners())
                if (manager.GpsEnabled) listener.OnProviderEnabled(LocationManager.GpsProvider);
                else listener.OnProviderDisabled(LocationManager.GpsProvider);
        });

        // connect or disconnect: a Bluetooth device by its name links or unlinks.
        public void Bluetooth(string change, string name) => Act(() =>
        {
            var action = change switch
            {
                "connect" => BluetoothDevice.ActionAclConnected,
                "disconnect" => BluetoothDevice.ActionAclDisconnected,
                _ => throw new ArgumentException("bt connect|disconnect <name>")
            };
            Broadcast(new Intent(action).PutExtra(BluetoothDevice.ExtraDevice, new BluetoothDevice(name)));
        });

        // As for a receiver of the manifest: a new instance per broadcast, on the UI thread, with the application's context.
        private void Broadcast(Intent intent)
        {
            var receivers = App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
            foreach (var type in receivers) ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent);
        }

        // " (background name)" of a view whose background is a drawable resource; "" otherwise.
        internal static string BackgroundName(View view) =>
            view.Background is BitmapDrawable drawable && Inflater.NameOf("Drawable", drawable.ResourceId) is string name
                ? $" (background {name})" : "";
    }
}
