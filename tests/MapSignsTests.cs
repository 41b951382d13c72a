/*
 * Opens the Signs map for a county after login and works on its markers. The first tap on a marker
 * selects it and a second tap opens the sign form, from which a sign is edited or deleted and the
 * change is synced to PMS. Markers are matched by exact latitude against the constants and the
 * coordinates LocalSign was given. PmsSigns reads back every sign PMS returns, and Dispose resets
 * the static county after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using Android.Widget;
using Compass.Pms.Authentication.Services;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Services;
using Compass.SpeedLimit.Droid;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Sign.UI;
using Xunit;

namespace SpeedLimit.Tests
{
    // The county's signs on the map, opened, edited and deleted, and the next sync taking the change to PMS.
    // Each test that changes PMS uses a county of its own (the PMS stand-in keeps one data set per county).
    [Collection("Pms")]
    public class MapSignsTests : IDisposable
    {
        /// <summary>
        /// These are the latitudes of the county's synced signs as the map places them. Exact
        /// equality on them holds only while markers keep these exact values.
        /// </summary>
        private const double OConnell = 53.3498, NaasRoad = 53.3331, Ranelagh = 53.326;

        public void Dispose() => AppConfig.SelectedCounty = "Carlow";

        [Fact]
        public async Task EditSignFromMap_ListedAsUpdated_NextSyncUpdatesPms()
        {
            using var device = SignsMap("Kerry CoCo");
            Assert.Contains("(53.3498, -6.2603) sign_50", device.Screen());
            Assert.Contains("(53.3331, -6.3105) sign_80", device.Screen());

            // The first tap only selects the marker. The second opens the sign read-only, with
            // Edit and Delete in the menu.
            device.TapMarker(MarkerAt(device, OConnell));
            Assert.Contains("selected_drawable+sign_50", device.Screen());
            device.TapMarker(MarkerAt(device, OConnell));
            Assert.True(device.WaitFor(() => device.Top is CaptureNewSignActivity && device.Screen().Contains("SignFormDetailStatusSpinner: Existing")), device.Screen());
            Assert.Contains("EditText SignFormDetailDescriptionText: \"O'Connell Street\" (disabled)", device.Screen());
            Assert.Contains("action_item_edit \"Edit\" | action_item_delete \"Delete\"", device.Screen());

            device.Menu("action_item_edit");
            // In edit mode the thumbnail downloads, and tapping it opens the full image.
            device.Tap("btnThumbnailDownload");
            Assert.True(device.WaitFor(() => device.Screen().Contains("imageItemImageView: bitmap 300x300 from sign1.jpg")), device.Screen());
            device.Tap("imageItemImageView");
            Assert.True(device.WaitFor(() => device.Screen().Contains("zoomLayoutItemImageView: bitmap from 14 bytes")), device.Screen());
            device.Dialog("Close");

            device.Type("SignFormDetailDescriptionText", "O'Connell Street north");
            device.Select("SignFormDetailSpeedLimitASpinner", "60 km/h");
            device.Menu("action_upload_save");
            // Saving returns to the map. The network goes off before Back so that Home does not
            // sync, leaving the sign listed as Updated.
            Assert.True(device.WaitFor(() => device.Top is ViewEditSignActivity));
            device.Network("off");
            device.Back();
            Assert.True(device.WaitFor(() => device.Top is HomeActivity && device.Screen().Contains("lvPendingSigns: 1 rows")), device.Screen());
            Assert.Contains(" - Updated", device.Screen());

            device.Network("wifi");
            device.Tap("btnSync");
            Assert.True(device.WaitFor(() => device.Screen().Contains("lvPendingSigns: 0 rows")), device.Screen());
            // The sign with PMS id 1 now has the edited description and limit 60.
            var sign = (await PmsSigns()).Item2.Single(s => s.PmsId == 1);
            Assert.Equal(("O'Connell Street north", 60), (sign.Description, sign.MaximumSpeedId1));
        }

        [Fact]
        public async Task Delete_SyncedSignBecomesPendingDeletion_NeverSyncedOneGoesAtOnce()
        {
            using var device = SignsMap("Mayo CoCo");
            // LocalSign is saved on the device only, so the All signs view shows it beside the
            // three synced signs.
            var local = device.Ui(() => LocalSign(53.34));
            device.Menu("menu_action_all_sings");
            Assert.True(device.WaitFor(() => device.Map.Markers.Count == 4), device.Screen());

            // A never-synced sign is deleted at once. A synced one leaves the map but stays as a
            // pending deletion until sync.
            DeleteOnMap(device, 53.34);
            Assert.Null(device.Ui(() => SpeedLimitApp.Current.Services.GetSign(local.Id)));
            DeleteOnMap(device, Ranelagh);
            Assert.Equal(2, device.Map.Markers.Count);

            device.Network("off");
            device.Back();
            Assert.True(device.WaitFor(() => device.Top is HomeActivity && device.Screen().Contains("lvPendingSigns: 1 rows")), device.Screen());
            Assert.Contains(" - Deleted", device.Screen());
            device.Network("wifi");
            device.Tap("btnSync");
            Assert.True(device.WaitFor(() => device.Screen().Contains("lvPendingSigns: 0 rows")), device.Screen());
            // After sync, PMS lists 3 as the only id in Item1.
            Assert.Equal(new[] { 3 }, (await PmsSigns()).Item1);
        }

        [Fact]
        public void MySigns_ShowsOnlyTheSignsThisUserSaved_AndStaysChosen()
        {
            using var device = SignsMap("Clare CoCo");
            device.Ui(() => LocalSign(53.34));

            // My signs shows only the user's local sign. The choice survives leaving and reopening
            // the map, as the menu title shows.
            device.Menu("menu_action_my_sings");
            Assert.True(device.WaitFor(() => device.Map.Markers.Count == 1 && device.Map.Markers[0].Position.Latitude == 53.34), device.Screen());
            device.Back();
            device.Tap("btnSigns");
            Assert.True(device.WaitFor(() => device.Map?.Markers.Count == 1), device.Screen());
            Assert.Contains("menu_action_select_sign_list_sort \"My signs\"", device.Screen());
            device.Menu("menu_action_all_sings");
            Assert.True(device.WaitFor(() => device.Map.Markers.Count == 4), device.Screen());
        }

        [Fact]
        public void Clustering_ClusterOpensWhenTapped_OffShowsOnlyTheSignsOnScreenZoomedIn()
        {
            using var device = SignsMap("Cavan CoCo");
            // At zoom 11 the three signs form one cluster titled 3. Tapping it zooms to 12 and
            // shows them separately.
            device.Zoom(11);
            Assert.Equal("3", device.Map.Markers.Single().Title);
            device.TapMarker("0");
            Assert.Contains("zoom 12, 3 markers", device.Screen());

            device.Menu("settings_item");
            // With clustering off, the map comes back zoomed past 12.5. At zoom 12 no markers are
            // drawn, and at zoom 14 only the sign under the camera shows.
            device.Tap("pref_clustering");
            device.Back();
            Assert.True(device.WaitFor(() => device.Top is ViewEditSignActivity && device.Map.CameraPosition.Zoom > 12.5), device.Screen());
            device.Zoom(12);
            Assert.Empty(device.Map.Markers);
            device.MoveMap(OConnell, -6.2603);
            device.Zoom(14);
            Assert.Equal(new[] { OConnell }, device.Map.Markers.Select(m => m.Position.Latitude));
            device.MoveMap(NaasRoad, -6.3105);
            Assert.Equal(new[] { NaasRoad }, device.Map.Markers.Select(m => m.Position.Latitude));
        }

        // Logged in to the county (auto upload on), past Home's warning, on the Signs map with the county's three synced signs.
        private static Device SignsMap(string county)
        {
            var device = DeviceFixture.LoggedIn(county);
            device.Tap("btnSigns");
            // Three markers mean the county's synced signs have loaded.
            Assert.True(device.WaitFor(() => device.Map?.Markers.Count == 3), device.Screen());
            return device;
        }

        /// <summary>
        /// Single throws if no marker, or more than one, has that latitude.
        /// </summary>
        private static string MarkerAt(Device device, double latitude) => device.Ui(() => device.Map.Markers.Single(m => m.Position.Latitude == latitude).Id);

        // A sign saved on the device by the user and never synced.
        private static Sign LocalSign(double latitude)
        {
            var sign = new Sign { ModifiedById = SpeedLimitApp.Current.CurrentUser.Id, PmsStatusId = 1, MaximumSpeedId1 = 100, Latitude = latitude, Longitude = -6.28 };
            SpeedLimitApp.Current.Services.SaveSign(sign);
            return sign;
        }

        // Selects the sign's marker, opens the sign with a second tap, deletes it and comes back to the map.
        private static void DeleteOnMap(Device device, double latitude)
        {
            device.TapMarker(MarkerAt(device, latitude));
            device.TapMarker(MarkerAt(device, latitude));
            Assert.True(device.WaitFor(() => device.Top is CaptureNewSignActivity && device.Screen().Contains("action_item_delete")), device.Screen());
            device.Menu("action_item_delete");
            device.Dialog("Yes");
            Assert.True(device.WaitFor(() => device.Top is ViewEditSignActivity && device.Map.Markers.All(m => m.Position.Latitude != latitude)), device.Screen());
        }

        private static async Task<Tuple<IEnumerable<int>, IEnumerable<Sign>, string>> PmsSigns()
        {
            // A start date ten years back takes in every sign PMS returns, and the tuple carries
            // ids in Item1 and signs in Item2.
            return await (await PmsFixture.PmsClient()).GetSpeedSigns(DateTime.UtcNow.AddYears(-10).ToString("o"));
        }
    }
}
