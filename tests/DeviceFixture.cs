using System;
using System.IO;
using Android.Host;
using Compass.SpeedLimit.Droid;

namespace SpeedLimit.Tests
{
    // Starts the app on the stand-in device in a fresh data folder and waits for the Login form to show.
    public static class DeviceFixture
    {
        public static Device StartApp()
        {
            var device = Device.Start(typeof(SpeedLimitApp).Assembly, Directory.CreateTempSubdirectory("device").FullName);
            if (!device.WaitFor(() => device.Find("btnLogin") != null)) throw new TimeoutException("no Login form:\n" + device.Screen());
            return device;
        }
    }
}
