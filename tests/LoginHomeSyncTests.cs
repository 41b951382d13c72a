/*
 * Drives login, Home, sync, log out and the About and Help dialogs on the device, each test from a
 * freshly started app. Several tests change static AppConfig values or use UsePmsWith to start a
 * second PMS server from an edited seed. Dispose restores the base URL and county and stops that
 * server, so the next test in the serial Pms collection sees the default PMS. Helpers log out,
 * bring Home back through Settings, wait for toasts, save signs straight through the app's
 * services and check whether sync gave them a PMS id.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Android.Host;
using Android.Widget;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.BLL;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Droid;
using Compass.SpeedLimit.Droid.Core.Home.UI;
using Compass.SpeedLimit.Droid.Core.Login.UI;
using Microsoft.AspNetCore.Builder;
using SQLite;
using Xunit;

using static SpeedLimit.Tests.DeviceFixture;

namespace SpeedLimit.Tests
{
    // On the device: login paths, offline login, Home, sync rules, log out, About, Help.
    [Collection("Pms")]
    public class LoginHomeSyncTests : IDisposable
    {
        /// <summary>
        /// The value is read when the test class is built, before any test changes the static URL.
        /// </summary>
        private readonly string _pmsUrl = AppConfig.BaseServiceUrl;
        private WebApplication _otherPms;

        public void Dispose()
        {
            AppConfig.BaseServiceUrl = _pmsUrl;
            AppConfig.SelectedCounty = "Carlow";
            // A server is stopped here only when UsePmsWith started one.
            _otherPms?.StopAsync().GetAwaiter().GetResult();
        }

        // No county, then each PMS error code.
        [Theory]
        [InlineData(null, "surveyor", "Survey1!", "Please select your county")]
        [InlineData("Carlow CoCo", "surveyor", "wrong", "Invalid username or password")]
        [InlineData("Carlow CoCo", "viewer", "Viewer1!", "User does not have permission")]
        [InlineData("Carlow CoCo", "locked", "Locked1!", "User is locked out for five minutes")]
        public void Login_Refused_ShowsItsMessage(string county, string user, string password, string message)
        {
            using var device = DeviceFixture.StartApp();
            // A null county leaves the county spinner untouched, which produces the first message.
            LogIn(device, user, password, county);
            Assert.True(Toasted(device, message), device.Screen());
            Assert.IsType<LoginActivity>(device.Top);
        }

        [Fact]
        public void Login_PermissionsDenied_AsksAgain()
        {
            using var device = DeviceFixture.StartApp();
            // With permissions denied, the login waits on a Permissions dialog. Allowing them and
            // choosing Ask Again completes the login.
            device.DenyPermissions = true;
            LogIn(device, "surveyor", "Survey1!");
            Assert.True(device.WaitFor(() => device.Screen().Contains("dialog \"Permissions\"")));
            device.DenyPermissions = false;
            device.Dialog("Ask Again");
            Assert.True(device.WaitFor(() => device.Top is HomeActivity && device.Find("btnSync") != null), device.Screen());
        }

        [Fact]
        public void Login_BelowPmsMinimumVersion_OpensTheStoreAndCloses()
        {
            using var device = DeviceFixture.StartApp();
            // The edited seed raises PMS's minimum major version to 2, above the app's 1.0.0.
            // Login therefore offers the update, closes the app and sends one outside intent to
            // the store URL.
            UsePmsWith("\"minimumMajorVersion\": 1", "\"minimumMajorVersion\": 2");
            LogIn(device, "surveyor", "Survey1!");
            Assert.True(device.WaitFor(() => device.Screen().Contains("dialog \"Update available\"")), device.Screen());
            device.Dialog("OK");
            Assert.True(device.WaitFor(() => device.Top == null));
            Assert.Equal(AppConfig.GooglePlayStoreUrl, device.Outside.Single().Data.ToString());
        }

        [Fact]
        public void Login_AutoSyncNotOnlyOnWifi_SyncsOnWifiBeforeHome()
        {
            using var device = LoggedIn();
            // The pattern counts only foreground sync lines. The two logins give exactly two, and
            // the Settings round trip adds no foreground line.
            Reopen(device);
            LogOut(device);
            LogIn(device, "surveyor", "Survey1!");
            Assert.True(device.WaitFor(() => device.Top is HomeActivity && device.Find("btnSync") != null), device.Screen());
            // FileShare.ReadWrite lets the log be read while the app still has it open for
            // writing.
            using var log = new StreamReader(new FileStream(Path.Combine(device.DataFolder, "logcat.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            Assert.Equal(2, Regex.Matches(log.ReadToEnd(), @"Sync\(\) UserId: \d+ Background: False").Count);
        }

        [Fact]
        public void Login_Offline_LetsInOnlyAUserWhoLoggedInBefore()
        {
            using var device = LoggedIn();
            LogOut(device);
            device.Network("off");
            // Offline, only a user who has logged in on this device before gets in: engineer never
            // has, and surveyor has.
            LogIn(device, "engineer", "Engineer1!");
            Assert.True(Toasted(device, "Login Failed - try again"));
            LogIn(device, "surveyor", "Survey1!");
            Assert.True(device.WaitFor(() => device.Top is HomeActivity), device.Screen());
        }

        [Fact]
        public void Login_Offline_RefusesAUserLockedByAFailedPmsCheck()
        {
            using var device = LoggedIn();
            LogOut(device);
            // The online attempt refused by PMS blocks the next offline login, even with the right
            // password.
            LogIn(device, "surveyor", "wrong");
            Assert.True(Toasted(device, "Invalid username or password"));
            device.Network("off");
            LogIn(device, "surveyor", "Survey1!");
            Assert.True(Toasted(device, "Login Failed - try again"));
        }

        [Fact]
        public void Login_Offline_PastTheOfflineDaysLimit_AsksForAnOnlineLogin()
        {
            using var device = LoggedIn();
            LogOut(device);
            using var db = new SQLiteConnection(Path.Combine(SpeedLimitApp.Current.FilesDir.Path, AppConfig.DBName));
            var info = new Manager(db).GetAppInfo();
            // The last version check is written straight into the app's SQLite database as one day
            // past the offline limit, so the offline login is refused.
            info.LastVersionCheckUtc = DateTime.UtcNow.AddDays(-AppConfig.OfflineLimitDays - 1).DateTimeToString();
            db.Update(info);
            device.Network("off");
            LogIn(device, "surveyor", "Survey1!");
            Assert.True(Toasted(device, "The application has been offline for a long period of time. Please login online."));
        }

        [Fact]
        public void Home_WarnsOnceListsPendingSignsAndExitsOnBackTwice()
        {
            using var device = LoggedIn();
            // With the network off every change stays pending. The edited synced sign lists as
            // Updated, the deleted one as Deleted and the new one as New.
            device.Network("off");
            var app = SpeedLimitApp.Current;
            var synced = app.Services.GetSigns().Take(2).ToArray();
            synced[0].ModifiedById = app.CurrentUser.Id;
            app.Services.SaveSign(synced[0]);
            app.Services.DeleteSign(synced[1].Id, app.CurrentUser.Id);
            NewSign();
            // Coming back to Home does not show the warning a second time.
            Reopen(device);

            var screen = device.Screen();
            Assert.DoesNotContain("Warning", screen);
            foreach (var status in new[] { "Updated", "Deleted", "New" })
                Assert.Matches(@"#\d \d{4}-\d\d-\d\d \d\d:\d\d:\d\d - " + status + "\n", screen);
            // The first Back only warns. The second closes the app, leaving nothing on top.
            device.Back();
            Assert.Contains("toast: Please click BACK again to exit", device.Screen());
            device.Back();
            Assert.True(device.WaitFor(() => device.Top == null));
        }

        [Fact]
        public void Sync_FromButtonAndMenu_UploadsPendingSigns()
        {
            using var device = LoggedIn("Wicklow CoCo");
            var first = NewSign();
            // Without a network, Sync only toasts. On Wi-Fi it uploads the sign and empties the
            // list, and the menu item starts the same upload.
            device.Network("off");
            device.Tap("btnSync");
            Assert.Contains("toast: No internet connection", device.Screen());
            device.Network("wifi");
            device.Tap("btnSync");
            Assert.True(device.WaitFor(() => Uploaded(first) && device.Find("btnSync") != null));
            Assert.Contains("lvPendingSigns: 0 rows", device.Screen());
            var second = NewSign();
            device.Menu("upload_sample_instruction_item");
            Assert.True(device.WaitFor(() => Uploaded(second) && device.Find("btnSync") != null));
        }

        [Fact]
        public void AutoSync_OnResume_FollowsTheAutoUploadAndWifiOnlySettings()
        {
            using var device = LoggedIn("Wicklow CoCo");
            var sign = NewSign();
            // The taps on auto upload and Wi-Fi only, made while on a mobile network, leave the
            // sign local, and a manual Sync is then refused for lack of Wi-Fi. Once on Wi-Fi,
            // simply returning to Home uploads the sign.
            Reopen(device, "pref_auto_upload");
            device.Network("mobile");
            Reopen(device, "pref_auto_upload", "pref_upload_only_wifi");
            Assert.False(Uploaded(sign));
            device.Tap("btnSync");
            Assert.Contains("toast: No Wi-Fi connected", device.Screen());
            device.Network("wifi");
            Reopen(device);
            Assert.True(device.WaitFor(() => Uploaded(sign) && device.Find("btnSync") != null));
        }

        [Fact]
        public void Sync_ScreenLeftWhileSyncing_LaterSyncsStillRun()
        {
            using var device = LoggedIn("Wicklow CoCo");
            var sign = NewSign();
            // Port 0 lets the system choose a free port. The listener never accepts, so requests
            // sent while the URL points there get no answer.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The doubled braces leave a literal {0} in the URL, in the same shape as the default
            // one.
            AppConfig.BaseServiceUrl = $"http://{silent.LocalEndpoint}/{{0}}/";
            device.Tap("btnCaptureData");
            device.Tap("location_button");
            device.Back();
            // The real URL is restored and the listener stopped before Home returns, so later
            // syncs can reach PMS.
            AppConfig.BaseServiceUrl = _pmsUrl;
            silent.Stop();
            device.Back();
            device.Dialog("Yes");

            // Home's own sync on resume, else a tap on Sync once that screen's sync has ended
            Assert.True(Enumerable.Range(0, 20).Any(_ =>
            {
                // Up to 20 rounds of half a second each give the stalled sync time to end before
                // the sign must be uploaded.
                if (device.Find("btnSync") != null) device.Tap("btnSync");
                return device.WaitFor(() => Uploaded(sign), 500);
            }), device.Screen());
        }

        [Fact]
        public void Sync_RefusedCredentials_AsksToLogInAgainAndLogsOut()
        {
            using var device = LoggedIn();
            LogOut(device);
            // On the new server the seed's "Survey1!" becomes "Changed1!". The app then asks the
            // user to log in again, and OK returns to Login as the only screen on the stack.
            UsePmsWith("\"Survey1!\"", "\"Changed1!\"");
            device.Network("mobile");
            LogIn(device, "surveyor", "Survey1!");
            Assert.True(device.WaitFor(() => device.Screen().Contains("dialog \"Authentication required\"")), device.Screen());
            device.Dialog("OK");
            Assert.True(device.WaitFor(() => device.Top is LoginActivity && device.Stack.Count == 1));
        }

        [Fact]
        public void LogOut_FromSettings_ClearsTheBackStack()
        {
            using var device = LoggedIn();
            device.Menu("settings_item");
            LogOut(device);
            // Logging out from Settings leaves Login as the only screen.
            Assert.Single(device.Stack);
        }

        [Fact]
        public void AboutAndHelp_ShowTheirDialogs()
        {
            using var device = LoggedIn();
            device.Menu("about_item");
            var about = device.Screen();
            Assert.Contains("tvVersion: \"App version: 1.0.0\"", about);
            Assert.Contains("tvCountry: \"Licenced in: Carlow CoCo\"", about);
            device.Dialog("OK");
            device.Menu("help_item");
            Assert.Contains("help_webview: file:///android_asset/help.html \"Speed Limit Signs - Help\"", device.Screen());
        }

        private static void LogOut(Device device)
        {
            // Log out is confirmed with Yes, then the method waits until Login is on top with its
            // button.
            device.Menu("log_out_item");
            device.Dialog("Yes");
            Assert.True(device.WaitFor(() => device.Top is LoginActivity && device.Find("btnLogin") != null));
        }

        // Home comes back (from Settings, where the preferences are tapped).
        private static void Reopen(Device device, params string[] preferences)
        {
            device.Menu("settings_item");
            foreach (var preference in preferences) device.Tap(preference);
            device.Back();
            // The wait result is ignored here; callers check afterwards whatever they need.
            device.WaitFor(() => device.Top is HomeActivity && device.Find("btnSync") != null);
        }

        /// <summary>
        /// Waits until the text appears among Toast.Shown.
        /// </summary>
        private static bool Toasted(Device device, string text) => device.WaitFor(() => Toast.Shown.Contains(text));

        private static Sign NewSign()
        {
            // The sign belongs to the current user, so it shows in that user's pending list.
            var sign = new Sign { ModifiedById = SpeedLimitApp.Current.CurrentUser.Id, PmsStatusId = 1, MaximumSpeedId1 = 50, Latitude = 53, Longitude = -6 };
            SpeedLimitApp.Current.Services.SaveSign(sign);
            return sign;
        }

        /// <summary>
        /// A sign counts as uploaded once sync has given it a PMS id above zero.
        /// </summary>
        private static bool Uploaded(Sign sign) => SpeedLimitApp.Current.Services.GetSign(sign.Id).PmsId > 0;

        // A PMS stand-in on a changed seed (as an administrator changes PMS), for the app's next login.
        private void UsePmsWith(string seedText, string changedText)
        {
            // seed.json from the test output is copied with one piece of text replaced. A new PMS
            // server on a free port serves the copy, and AppConfig then points the app at it with
            // the /{0}/ suffix.
            var seed = Path.Combine(Directory.CreateTempSubdirectory("seed").FullName, "seed.json");
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace(seedText, changedText));
            _otherPms = PmsServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", seed });
            _otherPms.StartAsync().GetAwaiter().GetResult();
            AppConfig.BaseServiceUrl = _otherPms.Urls.First() + "/{0}/";
        }
    }
}
