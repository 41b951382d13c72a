/*
 * Checks core rules without the device. It covers parsing of the three-part application version
 * and its comparison with PMS's minimum version. It also covers how the sign services number
 * signs, mark them pending and filter them by user and by status. Each test that needs storage
 * makes its own CoreFixture and disposes it at the end.
 */
using System;
using System.Linq;
using Compass.Pms.Authentication.Helpers;
using Compass.Pms.Authentication.Models;
using Compass.Pms.Authentication.Services;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Xunit;

namespace SpeedLimit.Tests
{
    public class CoreRulesTests
    {
        [Fact]
        public void ToApplicationVersion_ParsesThreeNumbers()
        {
            var version = "2.10.345".ToApplicationVersion();
            Assert.Equal((2, 10, 345), (version.Major, version.Minor, version.BuildNr));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("1.2")]
        [InlineData("1.x.3")]
        public void ToApplicationVersion_RejectsBadStrings(string value)
        {
            // A null value, a two-part string and a non-numeric part all throw ArgumentException.
            Assert.Throws<ArgumentException>(() => value.ToApplicationVersion());
        }

        /// <summary>
        /// The rows trace the rule. 1.9.9 against 2.0 and 2.0.9 against 2.1 need an update whatever
        /// the build, and 2.1.4 against 2.1.5 needs one. An equal 2.1.5 does not, a null minimum
        /// build lets 2.1.0 pass, and 3.0.0 passes 2.5.9 because the higher major decides.
        /// </summary>
        [Theory]
        [InlineData(1, 9, 9, 2, 0, null, true)]
        [InlineData(2, 0, 9, 2, 1, null, true)]
        [InlineData(2, 1, 4, 2, 1, 5, true)]
        [InlineData(2, 1, 5, 2, 1, 5, false)]
        [InlineData(2, 1, 0, 2, 1, null, false)]
        [InlineData(3, 0, 0, 2, 5, 9, false)]
        public void IsApplicationUpdateNeeded_ComparesMajorMinorBuild(int major, int minor, int build, int minMajor, int minMinor, int? minBuild, bool expected)
        {
            var data = new ApplicationVersionData { MajorVersion = minMajor, MinorVersion = minMinor, BuildVersion = minBuild };
            Assert.Equal(expected, new PmsApplicationVersionServices("http://127.0.0.1/").IsApplicationUpdateNeeded(new ApplicationVersion(major, minor, build), data));
        }

        [Fact]
        public void SaveSign_GivesNewSignIdsAndMakesEditedSyncedSignPending()
        {
            using var core = new CoreFixture();
            var user = core.AddUser("surveyor");
            var sign = new Sign { ModifiedById = user.Id, PmsStatusId = 1, MaximumSpeedId1 = 50 };
            // SaveSign gives a new sign a MobileSignId and a creation time.
            core.Services.SaveSign(sign);
            Assert.NotEqual(Guid.Empty, sign.MobileSignId.Value);
            Assert.False(string.IsNullOrEmpty(sign.CreatedOnUtc));

            // Saving through the manager marks the sign uploaded with a PMS id without going
            // through SaveSign, so it is not pending.
            sign.PmsId = 77;
            sign.IsUploaded = true;
            core.Manager.SaveSignItem(sign);
            Assert.Empty(core.Services.GetPendingSignsByUserId(user.Id));

            // Editing the synced sign and saving it through the services makes it pending again.
            sign.Description = "edited";
            core.Services.SaveSign(sign);
            Assert.Equal("edited", core.Services.GetPendingSignsByUserId(user.Id).Single().Description);
        }

        [Fact]
        public void PendingSigns_ArePerUser()
        {
            using var core = new CoreFixture();
            var first = core.AddUser("first");
            var second = core.AddUser("second");
            core.Services.SaveSign(new Sign { ModifiedById = first.Id });
            core.Services.SaveSign(new Sign { ModifiedById = second.Id });
            core.Services.SaveSign(new Sign { ModifiedById = second.Id });

            Assert.Single(core.Services.GetPendingSignsByUserId(first.Id));
            Assert.Equal(2, core.Services.GetPendingSignsByUserId(second.Id).Count());
            // An id with no user behind it throws instead of returning an empty list.
            Assert.Throws<ArgumentException>(() => core.Services.GetPendingSignsByUserId(99));
        }

        [Fact]
        public void GetSpeedSignLimits_OfUnknownStatusThrows()
        {
            using var core = new CoreFixture();
            core.Manager.SaveStatusItem(new Status { PmsId = 3, Name = "Existing" });
            // The limit links to the status through the status's PmsId, 3. Asking for status 4,
            // which was never saved, throws.
            core.Manager.SaveStatusSpeedLimitItem(new StatusSpeedLimit { StatusId = 3, PmsSpeedId = 50, SpeedValue = 50 });

            Assert.Single(core.Services.GetSpeedSignLimits(3));
            Assert.Throws<ArgumentException>(() => core.Services.GetSpeedSignLimits(4));
        }
    }
}
