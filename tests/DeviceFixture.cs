using System;
using System.IO;
using Android.Host;
using Compass.SpeedLimit.Droid;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Xunit;

namespace SpeedLimit.Tests
{
    // Starts the app on the stand-in device in a fresh data folder and waits for the Login form to show.
    public static class DeviceFixture
    {
        public static Device StartApp()
        {
            // Each start gets its own temporary folder, so no database or log carries over from an
            // earlier test.
            var device = Device.Start(typeof(SpeedLimitApp).Assembly, Directory.CreateTempSubdirectory("device").FullName);
            // The screen dump in the message shows what came up instead of Login.
            if (!device.WaitFor(() => device.Find("btnLogin") != null)) throw new TimeoutException("no Login form:\n" + device.Screen());
            return device;
        }

        public static void LogIn(Device device, string user, string password, string county = "Carlow CoCo")
        {
            // A null county leaves the spinner as it is, and a disabled spinner is never touched.
            if (county != null && device.Find("spinnerCounties").Enabled) device.Select("spinnerCounties", county);
            device.Type("etUsername", user);
            device.Type("etPassword", password);
            device.Tap("btnLogin");
        }

        // Online login up to Home, syncs done, warning dismissed.
        public static Device LoggedIn(string county = "Carlow CoCo")
        {
            var device = StartApp();
            LogIn(device, "surveyor", "Survey1!", county);
            Assert.True(device.WaitFor(() => device.Top is HomeActivity && device.Find("btnSync") != null), device.Screen());
            device.Dialog("OK");
            return device;
        }
    }
}
