/*
 * Reacts to Bluetooth link events for a recognised external GPS receiver by starting or stopping
 * an external Bluetooth GPS service and showing a short toast. Only ACL connect and ACL disconnect
 * are acted on; bond-state changes pass the intent filter but match no case in the switch. A
 * device counts as an external GPS only when its upper-cased name contains one of two fixed
 * markers, so other Bluetooth devices are ignored.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Compass.SpeedLimit.Core.Interfaces;
using System;

namespace Compass.SpeedLimit.Droid.Core.Map.Extra
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { BluetoothDevice.ActionAclDisconnected, BluetoothDevice.ActionAclConnected,
        BluetoothDevice.ActionBondStateChanged })]
    public class GpsExternalReceiver : BroadcastReceiver
    {
        private const string Tag = "External GPS Receiver";

        private readonly IPmsLog _log;

        public GpsExternalReceiver()
        {
            // The logger comes from the app singleton because the system creates
            // manifest-registered receivers through the parameterless constructor.
            _log = SpeedLimitApp.Current.PmsLog;
            _log.Info(Tag, $"{nameof(GpsExternalReceiver)} instanciates");
        }

        public override void OnReceive(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case BluetoothDevice.ActionAclDisconnected:
                    {
                        var externalDeviceDisconnected = GetExternalGpsDeviceName(intent);
                        if (externalDeviceDisconnected == null) break;
                        _log.Info(Tag,$"Disconnected External Device name: {externalDeviceDisconnected}");
                        // The stop request goes out before the toast. A device with no name, or
                        // with an unmatched name, leaves the service alone because of the null
                        // check above.
                        StopGpsService(context);
                        Toast.MakeText(context, "External GPS disconnected", ToastLength.Short).Show();
                        break;
                    }

                case BluetoothDevice.ActionAclConnected:
                    {
                        var externalDeviceConnected = GetExternalGpsDeviceName(intent);
                        if (externalDeviceConnected == null) break;
                        _log.Info(Tag, $"Connected External Device name: {externalDeviceConnected}");
                        StartGPSService(context);
                        Toast.MakeText(context, "External GPS connected with name: " + System.Environment.NewLine + externalDeviceConnected, ToastLength.Short).Show();
                        break;
                    }

            }



        }

        // Both start and stop set an explicit package as well as the action, as Android requires
        // explicit intents for StartService. The target service lives in a separate package.
        private void StartGPSService(Context context)
        {
            var startGPSServiceIntent = new Intent("googoo.android.btgps.action.SERVICE_START");
            startGPSServiceIntent.SetAction("googoo.android.btgps.action.SERVICE_START");
            startGPSServiceIntent.SetPackage("googoo.android.btgps");
            context.StartService(startGPSServiceIntent);
        }

        private void StopGpsService(Context context)
        {
            var gpsService = new Intent("googoo.android.btgps.action.SERVICE_STOP");
            gpsService.SetAction("googoo.android.btgps.action.SERVICE_STOP");
            gpsService.SetPackage("googoo.android.btgps");
            context.StartService(gpsService);
        }


        // Returns the device name as given when it matches, otherwise null. Example: "My xgps
        // unit" upper-cases to "MY XGPS UNIT", which contains XGPS, so "My xgps unit" is returned;
        // a headset name returns null, and so does a missing device or a missing name.
        private string GetExternalGpsDeviceName(Intent intent)
        {
            var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
            if (device?.Name == null)
            {
                return null;
            }

            return !device.Name.ToUpper().Contains("XGPS") && !device.Name.ToUpper().Contains("GARMIN GLO") ? null : device.Name;
        }
    }
}
