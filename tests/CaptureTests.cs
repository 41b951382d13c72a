/*
 * Drives the new-sign form on the device. NewSignScreen logs in and opens the form once its status
 * list has loaded. SetLocation sets a position away from the GPS fix, and the tests then fill,
 * save, cancel or sync the form. Photo gives each test small files whose bytes stay fixed once
 * written, so picking the same name twice offers the same image. Rows reads a spinner's rows as
 * they are shown. The first test follows one sign from the form to PMS and compares each chosen
 * value and the photo bytes with what PMS stores.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using Android.Widget;
using Compass.Pms.Authentication.Services;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Services;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Map.UI;
using Compass.SpeedLimit.Droid.Core.Sign.UI;
using Xunit;

namespace SpeedLimit.Tests
{
    // A new sign captured on the device (location, details, photos), saved, and uploaded by the next sync.
    [Collection("Pms")]
    public class CaptureTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own empty
        /// temporary folder for the photos it offers to the device.
        /// </summary>
        private readonly string _files = Directory.CreateTempSubdirectory("photos").FullName;

        [Fact]
        public async Task CaptureNewSign_SavedAsNew_NextSyncPutsItOnPmsWithItsPhoto()
        {
            using var device = NewSignScreen();
            // The fresh Guid makes the description unique, so the sign can be picked out of
            // everything PMS returns from the last hour.
            var description = "captured " + Guid.NewGuid();
            // Location must be set before saving. After SetLocation the form reports the second
            // GPS fix's accuracy (7 m) and marks the position as adjusted because the map was
            // moved off the fix.
            SetLocation(device);
            Assert.Contains("Accuracy: 7 m, adjusted: Yes", device.Screen());
            // Status is chosen first because the speed limit spinners stay disabled until a status
            // is chosen, and only then fill with that status's limits.
            device.Select("SignFormDetailStatusSpinner", "Existing");
            device.Select("SignFormDetailSpeedLimitASpinner", "50 km/h");
            device.Select("SignFormDetailSpeedLimitBSpinner", "80 km/h (Regional)");
            device.Select("SignFormDetailSizeSpinner", "750 mm");
            device.Select("SignFormDetailMountingSpinner", "Wall");
            device.Select("SignFormDetailMaintenanceRequireSpinner", "Faded");
            device.Select("SignFormDetailMaintenancePrioritySpinner", "Medium");
            device.Type("SignFormDetailRoundWidthText", "7.5");
            device.Type("SignFormDetailDescriptionText", description);
            // Each tap flips one switch, and PMS is later expected to report both IsRepeater and
            // IsNonTSMCompliant as true.
            device.Tap("SignFormDetailRepeaterSwitch");
            device.Tap("SignFormDetailTSMCompliantSwitch");
            // Photo queues the file the device camera will return. The camera button then stores
            // exactly one picture in the app's external Pictures folder.
            device.Photo(Photo("camera.jpg"));
            device.Tap("signFormPictureCameraButton");
            Assert.Single(Directory.GetFiles(Path.Combine(device.DataFolder, "external", "files", "Pictures", "SpeedLimitSignsAppPictures")));

            // With the network off the save cannot reach PMS, so the sign must stay in Home's
            // pending list as row #0, with its timestamp and the status New.
            device.Network("off");
            device.Menu("action_upload_save");
            // WaitFor polls until Home is on top with exactly one pending row, and the screen dump
            // becomes the failure message if it never is.
            Assert.True(device.WaitFor(() => device.Top is HomeActivity && ((ListView)device.Find("lvPendingSigns")).Adapter.Count == 1), device.Screen());
            Assert.Matches(@"#0 \d{4}-\d\d-\d\d \d\d:\d\d:\d\d - New", device.Screen());

            // Back on Wi-Fi, Sync uploads the pending sign and the list empties.
            device.Network("wifi");
            device.Tap("btnSync");
            Assert.True(device.WaitFor(() => ((ListView)device.Find("lvPendingSigns")).Adapter.Count == 0), device.Screen());

            // The ISO 8601 round-trip string for one hour ago limits PMS's answer to recent signs.
            // Item2 holds the signs, and Single fails if the description matches none or more than
            // one.
            var pms = await PmsFixture.PmsClient();
            var sign = (await pms.GetSpeedSigns(DateTime.UtcNow.AddHours(-1).ToString("o"))).Item2.Single(s => s.Description == description);
            // PMS stores the map position set in SetLocation (52.837, -6.935), not either GPS fix;
            // rounding to five places absorbs floating-point noise.
            Assert.Equal((52.837, -6.935), (Math.Round(sign.Latitude, 5), Math.Round(sign.Longitude, 5)));
            // Each chosen spinner row and the typed width are expected to arrive as the PMS ids
            // and value listed here, in the order they were set on the form.
            Assert.Equal((1, 50, 81, 2, 3, 2, 2, 7.5), (sign.PmsStatusId, sign.MaximumSpeedId1, sign.MaximumSpeedId2.Value, sign.PmsSizeId.Value,
                sign.PmsMountingId.Value, sign.PmsMaintenanceIssueId.Value, sign.PmsMaintenancePriorityId.Value, sign.RoadWidth.Value));
            Assert.True(sign.IsRepeater && sign.IsNonTSMCompliant);
            // The photo's bytes come back unchanged from PMS, fetched through the id of the sign's
            // only image.
            Assert.Equal(File.ReadAllBytes(Photo("camera.jpg")), await pms.GetSignAttachment(sign.Images.Single().PmsId, false));
        }

        [Fact]
        public void Save_AsksForEachMissingFieldInTurn_AndCancelAsksFirst()
        {
            using var device = NewSignScreen();
            // Save checks the fields in a fixed order and toasts about the first one missing:
            // location, then Status, then Limit A, then a picture. Supplying each field moves the
            // toast on to the next.
            device.Menu("action_upload_save");
            Assert.Contains("toast: Please set your location", device.Screen());
            SetLocation(device);
            device.Menu("action_upload_save");
            Assert.Contains("toast: Please select a Status", device.Screen());
            device.Select("SignFormDetailStatusSpinner", "Proposed");
            device.Menu("action_upload_save");
            Assert.Contains("toast: Please select Limit A", device.Screen());
            device.Select("SignFormDetailSpeedLimitASpinner", "30 km/h");
            device.Menu("action_upload_save");
            Assert.Contains("toast: Please take at least one picture", device.Screen());

            // Cancel asks for confirmation, and the negative answer keeps the form open.
            device.Menu("action_upload_cancel");
            Assert.Contains("Are you sure you want to cancel?", device.Screen());
            device.Dialog("negative");
            Assert.IsType<CaptureNewSignActivity>(device.Top);
            // Back raises the same question. The positive answer returns to Home with nothing
            // added to the pending list.
            device.Back();
            device.Dialog("positive");
            Assert.True(device.WaitFor(() => device.Top is HomeActivity), device.Screen());
            Assert.Equal(0, ((ListView)device.Find("lvPendingSigns")).Adapter.Count);
        }

        [Fact]
        public void SpeedLimits_AreTheChosenStatusOnes()
        {
            using var device = NewSignScreen();
            SetLocation(device);
            // Limit A stays disabled until a status is chosen.
            Assert.False(device.Find("SignFormDetailSpeedLimitASpinner").Enabled);

            device.Select("SignFormDetailStatusSpinner", "Removed");
            // The screen shows the selected index and the count of real choices. Removed has two
            // limits plus the placeholder row, which gives (0 of 2).
            Assert.True(device.WaitFor(() => device.Screen().Contains("Spinner SignFormDetailSpeedLimitASpinner: (please select) (0 of 2)")), device.Screen());
            Assert.Equal(new[] { "(please select)", "50 km/h", "100 km/h" }, Rows(device, "SignFormDetailSpeedLimitASpinner"));
            // Limit B offers the same rows as Limit A.
            Assert.Equal(Rows(device, "SignFormDetailSpeedLimitASpinner"), Rows(device, "SignFormDetailSpeedLimitBSpinner"));
            device.Select("SignFormDetailSpeedLimitASpinner", "100 km/h");

            // Changing the status replaces both lists with Proposed's four limits and clears the
            // earlier choice. The 100 km/h pick is therefore gone, and Save asks for Limit A
            // again.
            device.Select("SignFormDetailStatusSpinner", "Proposed");
            Assert.True(device.WaitFor(() => device.Screen().Contains("SignFormDetailSpeedLimitBSpinner: (please select) (0 of 4)")), device.Screen());
            Assert.Equal(new[] { "(please select)", "30 km/h", "50 km/h", "60 km/h", "80 km/h" }, Rows(device, "SignFormDetailSpeedLimitBSpinner"));
            Assert.True(device.Find("SignFormDetailSpeedLimitASpinner").Enabled);
            device.Menu("action_upload_save");
            Assert.Contains("toast: Please select Limit A", device.Screen());
        }

        [Fact]
        public void Photos_AtMostFive_NoDuplicate_RemovedOnlyWhenConfirmed()
        {
            using var device = NewSignScreen();
            // Five gallery picks fill the sign's picture slots, and a sixth is refused with a
            // toast.
            for (var i = 1; i <= 5; i++)
            {
                device.Pick(Photo($"p{i}.jpg"));
                device.Tap("signFormFromGalleryButton");
            }
            Assert.Contains("Pictures: 5/5", device.Screen());
            device.Pick(Photo("p6.jpg"));
            device.Tap("signFormFromGalleryButton");
            Assert.Contains("toast: The maximum number of images has been reached.", device.Screen());

            // Index 4 is the fifth image, p5.jpg. The first delete is cancelled; the second names
            // the file and removes it only after the positive answer.
            device.Tap("imageItemDeleteButton", 4);
            device.Dialog("negative");
            device.Tap("imageItemDeleteButton", 4);
            Assert.Contains("Do you want to remove this image? ('p5.jpg')", device.Screen());
            device.Dialog("positive");
            Assert.Contains("Pictures: 4/5", device.Screen());

            // Photo returns the existing p1.jpg with its bytes unchanged, so the form recognises
            // it as already added.
            device.Pick(Photo("p1.jpg"));
            device.Tap("signFormFromGalleryButton");
            Assert.Contains("toast: This image was already added to the sign!", device.Screen());
            // Indexes start at zero, so index 1 is the second image, and it opens a dialog titled
            // p2.jpg.
            device.Tap("imageItemImageView", 1);
            Assert.Contains("dialog \"p2.jpg\"", device.Screen());
        }

        private static Device NewSignScreen()
        {
            var device = DeviceFixture.LoggedIn();
            device.Tap("btnCaptureData");
            // More than one row means the status spinner holds real statuses besides its
            // placeholder, so reference data has loaded before any field is set.
            Assert.True(device.WaitFor(() => device.Find("SignFormDetailStatusSpinner") is Spinner s && s.Adapter?.Count > 1), device.Screen());
            return device;
        }

        // A GPS fix, the Location screen, the map moved off the fix, Set Location, back to the form.
        private static void SetLocation(Device device)
        {
            // The first fix (accuracy 9) centres the location map at zoom 18. The second fix
            // (accuracy 7) is the one the form reports, and moving the map to 52.837, -6.935 sets
            // the stored position.
            device.Gps(52.8365, -6.9341, 9);
            device.Tap("location_button");
            Assert.True(device.WaitFor(() => device.Top is LocationMapActivity && device.Screen().Contains("camera (52.8365, -6.9341) zoom 18")), device.Screen());
            device.Gps(52.8366, -6.9342, 7);
            device.MoveMap(52.837, -6.935);
            device.Tap("set_location_button");
            device.Back();
            // The form is ready again once it shows the location time.
            Assert.True(device.WaitFor(() => device.Top is CaptureNewSignActivity && device.Find("location_time_textview") != null), device.Screen());
        }

        private string Photo(string name)
        {
            var path = Path.Combine(_files, name);
            // The file is written once with sixteen random bytes and reused afterwards, so within
            // a test the same name always gives the same content.
            if (!File.Exists(path)) File.WriteAllBytes(path, Guid.NewGuid().ToByteArray());
            return path;
        }

        /// <summary>
        /// Each row's view is read as text. An empty row shows its hint in brackets, which is how
        /// the placeholder reads as (please select).
        /// </summary>
        private static string[] Rows(Device device, string spinner) => device.Ui(() =>
        {
            var adapter = ((Spinner)device.Find(spinner)).Adapter;
            return Enumerable.Range(0, adapter.Count).Select(i => (TextView)adapter.GetView(i, null, null))
                .Select(v => string.IsNullOrEmpty(v.Text) ? $"({v.Hint})" : v.Text).ToArray();
        });
    }
}
