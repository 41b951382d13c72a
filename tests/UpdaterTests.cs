/*
 * Checks Updater.IsLatestVersion against three sources: the shared PMS server, a second server
 * whose seed publishes a higher latestVersion, and an address where nothing answers. The URL lives
 * in the static AppConfig.UrlVersionChecker, which each check sets after starting the app and
 * before building the Updater.
 */
using System;
using System.IO;
using System.Linq;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Droid.Core.Login.Model;
using Xunit;

namespace SpeedLimit.Tests
{
    [Collection("Pms")]
    public class UpdaterTests
    {
        private const string LatestVersionPath = "/download/MapRoad/SpeedLimitsApp/latestVersion";
        private readonly PmsFixture _pms;

        public UpdaterTests(PmsFixture pms) => _pms = pms;

        private static bool IsLatestVersion(string versionCheckerUrl)
        {
            using var device = DeviceFixture.StartApp();
            AppConfig.UrlVersionChecker = versionCheckerUrl;
            return new Updater(device.Top, device.Top.PackageName).IsLatestVersion();
        }

        [Fact]
        public void IsLatestVersion_ComparesPublishedCodeWithInstalledOne()
        {
            // The default seed publishes latestVersion 1, which the installed app counts as
            // latest.
            Assert.True(IsLatestVersion(_pms.RootUrl + LatestVersionPath));

            var seed = Path.Combine(Directory.CreateTempSubdirectory("seed").FullName, "seed.json");
            // The copy raises the value to 2 by exact text replacement, so the seed must keep that
            // exact spacing.
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace("\"latestVersion\": 1,", "\"latestVersion\": 2,"));
            // Port 0 lets the second server bind a free port of its own.
            var newer = PmsServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", seed });
            newer.StartAsync().GetAwaiter().GetResult();
            try
            {
                Assert.False(IsLatestVersion(newer.Urls.First() + LatestVersionPath));
            }
            finally
            {
                // The second server is stopped even when the assertion fails.
                newer.StopAsync().GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void IsLatestVersion_RethrowsWhenServerCannotBeReached()
        {
            using var device = DeviceFixture.StartApp();
            // Nothing is expected to answer at this address.
            AppConfig.UrlVersionChecker = "http://127.0.0.1:9" + LatestVersionPath;
            var updater = new Updater(device.Top, device.Top.PackageName);
            // Any exception type is accepted, since only the rethrow matters.
            Assert.ThrowsAny<Exception>(() => updater.IsLatestVersion());
        }
    }
}
