/*
 * Drives the core services against the shared in-process PMS server, while each test gets its own
 * database through CoreFixture. One test checks that the version check locks and unlocks the app
 * info. The other runs two syncs. The first uploads a locally saved sign with its photo and pulls
 * down the server's signs. Between the syncs, a separate authenticated client edits one server
 * sign and deletes another, and the second sync must bring both changes into the local records.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Compass.Pms.Authentication.Models;
using Compass.SpeedLimit.Core;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Models;
using Compass.SpeedLimit.Core.PMSExceptions;
using Compass.SpeedLimit.Core.Services;
using Xunit;

namespace SpeedLimit.Tests
{
    /// <summary>
    /// Joining the collection makes sure PmsFixture has started and set the static AppConfig before
    /// these tests run, and xUnit does not run tests of one collection in parallel.
    /// </summary>
    [Collection("Pms")]
    public class PmsServicesTests
    {
        [Fact]
        public async Task CheckApplicationVersion_LocksBelowMinimumAndUnlocksAgain()
        {
            using var core = new CoreFixture();
            Assert.False((await core.Services.CheckApplicationVersion(new ApplicationVersion(0, 9, 0), true)).IsValid);
            // A failed check with the flag true leaves the stored app info locked.
            Assert.True(core.Manager.GetAppInfo().IsLocked);
            Assert.False((await core.Services.CheckApplicationVersion(new ApplicationVersion(0, 9, 0), false)).IsValid);
            // Version 1.0.0 passes the check and clears the lock set above.
            Assert.True((await core.Services.CheckApplicationVersion(new ApplicationVersion(1, 0, 0), true)).IsValid);
            Assert.False(core.Manager.GetAppInfo().IsLocked);
        }

        [Fact]
        public async Task DoSync_UploadsNewSignWithPhotoAndDownloadsChangesAndDeletions()
        {
            using var core = new CoreFixture();
            var user = await core.Services.AuthenticateUser("surveyor", "Survey1!");
            var photo = Path.Combine(core.Folder, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
            var sign = new Sign { ModifiedById = user.Id, PmsStatusId = 1, MaximumSpeedId1 = 50, Latitude = 53.3, Longitude = -6.2, Description = "new sign" };
            sign.Images = new[] { new SignImage { CapturedImagePath = photo } };
            // Saved only locally, so the next sync has to pick it up as pending.
            core.Services.SaveSign(sign);

            await core.Services.DoSync(user.EncryptedUsernamePassword);

            Assert.Contains(core.Services.GetStatuses(), s => s.PmsId == 1);
            var uploaded = core.Services.GetSign(sign.Id);
            // The upload marks the sign as uploaded and records the id the server assigned.
            Assert.True(uploaded.IsUploaded && uploaded.PmsId > 0);
            Assert.Empty(core.Services.GetPendingSignsByUserId(user.Id));
            var image = core.Services.GetSignImages(sign.Id).Single();
            // The attachment, fetched back by its server id, must equal the four bytes written
            // above.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, await core.Services.GetSignAttachment(image.PmsId, false));
            // Every local sign other than the new one came down from the server; at least two are
            // needed, since the second one is deleted below.
            var fromPms = core.Services.GetSigns().Where(s => s.Id != sign.Id).ToList();
            Assert.NotEmpty(fromPms);

            // Changes are made on the server, so the next sync sees them as remote edits.
            var pms = await PmsFixture.PmsClient();
            var changed = fromPms[0];
            await pms.UpdateSign(new UpdateSignParameter { PmsSignId = changed.PmsId, StatusId = 1, MaxSpeedId1 = 80, Description = "changed on PMS",
                Geometry4326 = new Geometry4326 { Type = "Point", Coordinates = new[] { changed.Longitude, changed.Latitude } }, AttachemntRequestDatas = new AttachemntRequestData[0] });
            await pms.DeleteSign(fromPms[1].PmsId);

            // Clearing the log means the count message checked below can only come from the second
            // sync.
            core.Log.Clear();
            await core.Services.DoSync(user.EncryptedUsernamePassword);

            Assert.Equal("changed on PMS", core.Services.GetSign(changed.Id).Description);
            Assert.True(core.Services.GetSign(fromPms[1].Id).IsDeleted);
            // Exactly one sign is reported as downloaded in the second sync, while the deletion
            // still shows up as IsDeleted on the local record.
            Assert.Contains("DownloadSignsFromPms - Count of downloaded signs from PMS: 1", core.Log);

            // PMS refusing the download (here: no token) fails the download with its message
            var refused = await Assert.ThrowsAsync<PmsDownloadSignsException>(() => new PmsWebServices(new BaseClient(AppConfig.ServiceUrl)).GetSpeedSigns(DateTime.UtcNow.ToString("o")));
            // The server's refusal text becomes the exception message unchanged.
            Assert.Equal("The pmstoken cookie is missing", refused.Message);
        }
    }
}
