/*
 * Works the Android app through the DeviceFixture host: each test starts a device, taps views by
 * id and asserts on the text dump from Screen(). WaitFor results are asserted with that dump as
 * the failure message, so a stuck screen shows up in the report. Two private helpers log in and
 * then bring the device to the signs map or to the file picker. Device state such as the pictures
 * folder preference and created folders stays on disk, so the second picker test passes in a name
 * to make a folder before the picker opens.
 */
using System.IO;
using System.Linq;
using Android.Host;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Settings.UI;
using Compass.SpeedLimit.Droid.Utilities;
using Xunit;

using static SpeedLimit.Tests.DeviceFixture;

namespace SpeedLimit.Tests
{
    // The settings screen with its file picker, the map's GPS accuracy badge, GPS off, the Bluetooth GPS.
    [Collection("Pms")]
    public class SettingsGpsTests
    {
        [Fact]
        public void FilePicker_NewFolderChosen_BecomesThePicturesFolderTheCameraReads()
        {
            // The folder is the pictures folder as it stood before this test changed anything.
            using var device = OpenFilePicker(out var folder);
            device.Menu("action_new_folder");
            device.Type("etNewFolder", "Survey 2026");
            device.Dialog("OK");
            // Entering row 0 and then going up one level has to return to the starting folder, as
            // shown in the path label.
            device.Item("android:list", 0);
            device.Tap("upOneLevelButton");
            Assert.Contains($"tvCurrentFolderPath: \"{folder}\"", device.Screen());
            device.Item("android:list", 0);
            // Choosing with row 0 selected picks the newly made folder, which the asserts below
            // check against.
            device.Tap("btnChoose");

            var chosen = Path.Combine(folder, "Survey 2026");
            Assert.True(device.WaitFor(() => device.Top is SettingsActivity), device.Screen());
            // The stored preference is read through device.Ui rather than directly.
            Assert.Equal(chosen, device.Ui(() => PreferencesUtils.GetString("pref_pictures_folder", "")));
            Assert.Contains($"Preference pref_pictures_folder: \"Pictures folder\" ({chosen})", device.Screen());
        }

        [Fact]
        public void FilePicker_ExistingFolderName_IsRefused()
        {
            // The picker opens on a folder that already contains "Kept".
            using var device = OpenFilePicker(out _, "Kept");
            device.Menu("action_new_folder");
            device.Type("etNewFolder", "Kept");
            device.Dialog("OK");

            var screen = device.Screen();
            Assert.Contains("toast: The selected folder already exists", screen);
            // The refused name adds no row, so only the existing folder is listed.
            Assert.Contains("ListView android:list: 1 rows", screen);
        }

        [Fact]
        public void Gps_MapBadge_FollowsFixesAndTheirLoss()
        {
            using var device = SignsMap();
            // Before any fix, the badge shows N/A on the bad background.
            Assert.Contains("TextView view_accurancy: \"Accuracy: N/A \" (background accurancyBadHolder)", device.Screen());

            // An 8 m fix lies within the 15 m limit, so it gets the Ok background.
            device.Gps(52.84, -6.93, 8);
            Assert.Contains("TextView view_accurancy: \"Accuracy: 8 m\" (background accurancyOkHolder)", device.Screen());

            // Switching the provider off drops the badge back to N/A and bad.
            device.GpsProvider("off");
            Assert.Contains("TextView view_accurancy: \"Accuracy: N/A \" (background accurancyBadHolder)", device.Screen());
        }

        [Fact]
        public void Gps_AccuracyBands_OkUpTo15MediumUpTo35ElseBad()
        {
            using var device = SignsMap();
            // The pairs probe both sides of each limit: 15 is still Ok and 15.5 is Medium, 35 is
            // still Medium and 35.5 is Bad. Each value goes into the expected text the same way
            // the app prints it, for example "Accuracy: 15.5 m".
            foreach (var (accuracy, band) in new[] { (15f, "Ok"), (15.5f, "Medium"), (35f, "Medium"), (35.5f, "Bad") })
            {
                device.Gps(52.84, -6.93, accuracy);
                Assert.Contains($"\"Accuracy: {accuracy} m\" (background accurancy{band}Holder)", device.Screen());
            }
        }

        [Fact]
        public void GpsOff_NextScreenOffersTheLocationSettings()
        {
            using var device = LoggedIn();
            device.GpsProvider("off");
            device.Tap("btnSigns");
            // The prompt shows up on the way to the signs screen, not at login.
            Assert.Contains("Your GPS seems to be disabled, do you want to enable it?", device.Screen());

            device.Dialog("Yes");
            // Answering Yes sends an intent out of the app, and the latest outside intent must be
            // the location source settings action.
            Assert.Equal(Android.Provider.Settings.ActionLocationSourceSettings, device.Outside.Last().Action);
        }

        [Fact]
        public void BluetoothXgps_ConnectAndDisconnect_StartAndStopTheGpsService()
        {
            using var device = DeviceFixture.StartApp();
            device.Bluetooth("connect", "XGPS160");
            var screen = device.Screen();
            Assert.Contains("toast: External GPS connected with name: XGPS160", screen);
            // The external GPS service is started with the START action.
            Assert.Contains("event: service started: googoo.android.btgps.action.SERVICE_START", screen);

            device.Bluetooth("disconnect", "XGPS160");
            screen = device.Screen();
            Assert.Contains("toast: External GPS disconnected", screen);
            // Disconnecting sends the STOP action to the service through a service start as well,
            // which is why the event text is again "service started".
            Assert.Contains("event: service started: googoo.android.btgps.action.SERVICE_STOP", screen);
        }

        /// <summary>
        /// Whether a device counts as a GPS depends only on its name: the first name starts the
        /// service and the second does not.
        /// </summary>
        [Theory]
        [InlineData("Garmin GLO 2", true)]
        [InlineData("JBL Flip", false)]
        public void BluetoothDevice_CountsAsExternalGpsByItsName(string name, bool isGps)
        {
            using var device = DeviceFixture.StartApp();
            device.Bluetooth("connect", name);
            Assert.Equal(isGps, device.Events.Any(e => e.EndsWith("SERVICE_START")));
        }

        private static Device SignsMap()
        {
            var device = LoggedIn();
            device.Tap("btnSigns");
            // The map counts as open once the accuracy badge view exists.
            Assert.True(device.WaitFor(() => device.Find("view_accurancy") != null), device.Screen());
            return device;
        }

        // The picker on the pictures folder (with a folder already made there, if named).
        private static Device OpenFilePicker(out string folder, string existing = null)
        {
            var device = LoggedIn();
            folder = device.Ui(() => PreferencesUtils.GetString("pref_pictures_folder", ""));
            // The extra folder is made on disk before the picker opens, so it appears in the first
            // listing.
            if (existing != null) Directory.CreateDirectory(Path.Combine(folder, existing));
            device.Menu("settings_item");
            device.Tap("pref_pictures_folder");
            // Returns only once the picker activity is on top.
            Assert.True(device.WaitFor(() => device.Top is FilePickerActivity), device.Screen());
            return device;
        }
    }
}
