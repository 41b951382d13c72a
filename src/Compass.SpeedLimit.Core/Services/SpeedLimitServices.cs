/*
 * Connects a speed-sign app's local SQLite store to the PMS web service: it signs users in,
 * decides whether the app must lock for a version update, and runs a two-way sync of signs and
 * their reference data. Local reads and writes go through a Manager built over the given
 * connection, and every remote call goes through one PmsWebServices that shares a single
 * BaseClient, so the "pmstoken" cookie stored after a successful sign-in travels with this
 * instance's later requests. DoSync fixes the order: re-authenticate, read the last-sync time, get
 * a token, download metadata, upload pending signs, download changed signs, then store the new
 * sync time. A failure in each sync stage is rewrapped in a stage-specific Pms exception that
 * keeps the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Interfaces;
using Compass.SpeedLimit.Core.PMSExceptions;
using Compass.SpeedLimit.Core.Models;
using SQLite;
using Compass.Pms.Authentication.Models;
using Compass.Pms.Authentication.Services;
using Compass.SpeedLimit.Core.BLL;
namespace Compass.SpeedLimit.Core.Services
{
    public class SpeedLimitServices : ISpeedLimitServices
    {
        /// <summary>
        /// Shared HTTP client; the token cookie added after authentication is held here, so every
        /// web call made through _webServices carries it.
        /// </summary>
        private readonly BaseClient _client;
        /// <summary>
        /// Local data layer over the SQLite connection; it also provides the Begin/Commit/Rollback
        /// transaction calls used by sync and delete.
        /// </summary>
        private readonly IManager _manager;
        private readonly IPmsCryptographyServicesPcl _pmsCryptographyServices;
        private readonly IPmsWebServices _webServices;
        private readonly IPmsLog _pmsLog;
        /// <summary>
        /// Log tag for most entries; GetLocalUser(string) and the error path of
        /// CheckApplicationVersion log under their own tags instead.
        /// </summary>
        private readonly string _tag = "SpeedLimitServices";
        private readonly IFileTools _pmsFileTools;

        public SpeedLimitServices(
           SQLiteConnection connection,
           IPmsCryptographyServicesPcl pmsCryptographyServices,
           IPmsLog pmsLog,
           IFileTools pmsFileTools
        )
        {
            // The service URL is read from AppConfig once, at construction; the SQLite connection
            // itself is not kept here, only handed to the Manager.
            _client = new BaseClient(AppConfig.ServiceUrl);
            _manager = new BLL.Manager(connection);
            _pmsCryptographyServices = pmsCryptographyServices;
            _pmsFileTools = pmsFileTools;
            _webServices = new PmsWebServices(_client);
            _pmsLog = pmsLog;
        }

        #region Authenticate User

        /// <summary>
        /// Offline first: a stored user whose hash matches the given pair and who is not locked is
        /// returned without any network call. Otherwise the web service decides. Either way the
        /// returned user carries the encrypted username/password pair, which is what DoSync later
        /// takes and decrypts.
        /// </summary>
        public async Task<User> AuthenticateUser(string username, string password)
        {
            _pmsLog.Debug(_tag, "AuthenticateUser - started with username = " + username);

            // Blank input is rejected before any hashing or network work.
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                _pmsLog.Error(_tag, "AuthenticateUser - Invalid username or password");
                throw new PmsAuthenticateUserException("Invalid username or password",
                    PmsErrorCode.InvalidUserIdOrPassword);
            }

            // The hash of the pair is the lookup key, so a local login only succeeds when both
            // values match the hash stored by an earlier successful online login.
            var usernamePasswordHash = _pmsCryptographyServices.HashUsernamePassword(username, password);

            var localUser = _manager.GetUser(usernamePasswordHash);

            // A locked user falls through to the online check, so a user locked after a failed
            // remote check is unlocked again by the next successful online login.
            if (localUser != null && !localUser.IsLocked)
            {
                _pmsLog.Debug(_tag, "AuthenticateUser - user (" + username + ") was found in local database");

                localUser.EncryptedUsernamePassword =
                    _pmsCryptographyServices.EncryptUsernamePassword(username, password);
                return localUser;
            }

            _pmsLog.Debug(_tag, "AuthenticateUser - user (" + username +
                                ") was not found in local database, validation with Web-Service");

            // Any exception from the remote check reaches the caller unchanged.
            var user = await AuthenticateUserWithPmsWebService(username, password);

            user.EncryptedUsernamePassword = _pmsCryptographyServices.EncryptUsernamePassword(username, password);

            return user;
        }

        /// <summary>
        /// On success it upserts the local user by username with a fresh hash and IsLocked false,
        /// and stores the returned token as the "pmstoken" cookie. On a rejection it locks an
        /// existing local user, which blocks offline login with those credentials, and throws with
        /// the server's message and error code.
        /// </summary>
        private async Task<User> AuthenticateUserWithPmsWebService(string username, string password)
        {
            AuthenticateUserResponse authData;
            try
            {
                authData = await _webServices.AuthenticateUser(username, password);
            }
            catch (Exception ex)
            {
                // Transport failures are logged and rethrown before any local user is read or
                // changed, so a network failure never locks anyone.
                _pmsLog.Error(_tag, "AuthenticateUserWithPmsWebService - Exception occured. " + ex.Message);
                throw;
            }

            // Looked up by username, not by hash, so after a password change the same record is
            // found and its hash is overwritten.
            var user = GetLocalUser(username);

            if (authData.Success)
            {
                _pmsLog.Info(_tag, "user (" + username + ") was validated successfully by Web-Service");

                user = user ?? new User { Username = username };
                user.IsLocked = false;
                user.HashedUsernamePassword = _pmsCryptographyServices.HashUsernamePassword(username, password);
                _manager.SaveUserItem(user);

                // The token is the string form of authData.Data.
                _client.AddCookie("pmstoken", authData.Data.ToString());

                return user;
            }

            // Only an unlocked user is saved as locked; an already locked one needs no write.
            if (user != null && !user.IsLocked)
            {
                LockLocalUser(user);
            }

            _pmsLog.Error(_tag, "AuthenticateUser - user (" + username + ") was not found in PMS. Error message: " +
                               authData.ErrorMessage);

            throw new PmsAuthenticateUserException(authData.ErrorMessage, authData.ErrorCode);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes the same remote call as sign-in but touches no local user data. It either returns
        /// true with the cookie set or throws, so it never returns false.
        /// </summary>
        private async Task<bool> GetPmsTokenForUser(string username, string password)
        {
            _pmsLog.Debug(_tag, "GetPmsTokenForUser - user (" + username + ") started");

            var authData = await _webServices.AuthenticateUser(username, password);
            if (authData.Success)
            {
                _pmsLog.Debug(_tag, "GetPmsTokenForUser - user (" + username +
                                    ") was validated successfully with Web-Service");
                _client.AddCookie("pmstoken", authData.Data.ToString());
                return true;
            }

            _pmsLog.Error(_tag, "AuthenticateUser - user (" + username + ") was not found in PMS. Error message: " +
                                authData.ErrorMessage);
            throw new PmsAuthenticateUserException(authData.ErrorMessage, authData.ErrorCode);
        }

        #endregion

        #region Update Sign
        /// <summary>
        /// Returns true on success and otherwise throws PmsUploadSignException with the server's
        /// message, so a caller that checks the result only ever sees true.
        /// </summary>
        public async Task<bool> DeleteSignFromPms(int? signPmsId)
        {

            _pmsLog.Debug(_tag, "DeleteSignFromPms - started");

            var delSign = await _webServices.DeleteSign(signPmsId);

            if (delSign.Success)
            {
                _pmsLog.Debug(_tag, "DeleteSignFromPms - sign (signPmsId = " + signPmsId + ") was deleted successfully");
                return true;
            }

            _pmsLog.Error(_tag, "DeleteSignFromPms - sign (signPmsId = " + signPmsId +
           ") was not deleted successfully. Error message: " +
           delSign.ErrorMessage);
            throw new PmsUploadSignException(delSign.ErrorMessage);
        }

        /// <summary>
        /// Creates the sign on the server when it has no PmsId, otherwise updates it. The result is
        /// the new server id after a create, -1 after an update, or the existing PmsId when the
        /// server reports the sign no longer exists. For example, a create answered with SignId 57
        /// returns 57, an update of PmsId 12 returns -1, and an update of 12 answered "does not
        /// exist" returns 12 with IsDeleted set.
        /// </summary>
        public async Task<int> UploadSignToPms(Sign sign)
        {
            _pmsLog.Debug(_tag, "UploadSign - started");

            var createSignParameter = GetCreateSignParameter(sign);
            CreateSignResponse posSign;
            if (!sign.PmsId.HasValue)
            {
                posSign = await _webServices.CreateSign(createSignParameter);
            }
            else
            {

                // An update sends the same payload as a create plus the server id.
                var updateSignParameter = GetUpdateSignParameter(sign.PmsId, createSignParameter);
                posSign = await _webServices.UpdateSign(updateSignParameter);
            }

            if (posSign.Success)
            {
                _pmsLog.Debug(_tag, "UploadSign - sign (MobileSignID = " + sign.MobileSignId + ") was uploaded successfully");
                return !sign.PmsId.HasValue ? posSign.Data.SignId : -1;
            }

            // The missing-sign case is recognised by a case-sensitive substring of the server's
            // error text, and it returns instead of throwing.
            if (posSign.ErrorMessage.Contains("The specified Sign does not exist"))
            {
                _pmsLog.Error(_tag, "UploadSign - sign (MobileSignID = " + sign.MobileSignId +
                                    ") was not uploaded successfully. Error message: " + posSign.ErrorMessage);

                // The flag is only set on the object here; UploadSignsToPms saves the sign after
                // this returns.
                sign.IsDeleted = true;
                return sign.PmsId.Value;
            }


            _pmsLog.Error(_tag, "UploadSign - sign (MobileSignID = " + sign.MobileSignId +
                ") was not uploaded successfully. Error message: " +
                posSign.ErrorMessage);
            throw new PmsUploadSignException(posSign.ErrorMessage);
        }

        /// <summary>
        /// Copies every create field by hand, so a field added to CreateSignParameter must be added
        /// here too or updates will not send it.
        /// </summary>
        private UpdateSignParameter GetUpdateSignParameter(int? pmsSignId, CreateSignParameter createSignParameter)
        {
            return new UpdateSignParameter
            {
                PmsSignId = pmsSignId,
                AttachemntRequestDatas = createSignParameter.AttachemntRequestDatas,
                Description = createSignParameter.Description,
                Geometry4326 = createSignParameter.Geometry4326,
                MaintenanceIssueId = createSignParameter.MaintenanceIssueId,
                MaintenancePriorityId = createSignParameter.MaintenancePriorityId,
                MaxSpeedId1 = createSignParameter.MaxSpeedId1,
                MaxSpeedId2 = createSignParameter.MaxSpeedId2,
                MobileSignId = createSignParameter.MobileSignId,
                NonTsmCompliant = createSignParameter.NonTsmCompliant,
                IsRepeater = createSignParameter.IsRepeater,
                RoadWidth = createSignParameter.RoadWidth,
                MountingId = createSignParameter.MountingId,
                SizeId = createSignParameter.SizeId,
                StatusId = createSignParameter.StatusId
            };
        }

        /// <summary>
        /// Builds the request payload from a local sign. Attachments are sent only if already
        /// placed in sign.Attachments (UploadSignsToPms adds images not yet on the server), and
        /// Attachments must not be null because Select throws on a null source. The point
        /// coordinates go longitude first, then latitude.
        /// </summary>
        private CreateSignParameter GetCreateSignParameter(Sign sign) => new CreateSignParameter
        {
            AttachemntRequestDatas = sign.Attachments.Select(x => new AttachemntRequestData
            {
                ContentType = x.ContentType,

                Data = x.Data,

                FileName = x.FileName,

                MobileSignAttachmentId = x.MobileSignAttachmentId
            }).ToArray(),
            Description = sign.Description,

            Geometry4326 = new Geometry4326
            {
                Type = "Point",
                Coordinates = new[] { sign.Longitude, sign.Latitude }
            },

            MaintenanceIssueId = sign.PmsMaintenanceIssueId,

            MaintenancePriorityId = sign.PmsMaintenancePriorityId,

            MaxSpeedId1 = sign.MaximumSpeedId1,

            MaxSpeedId2 = sign.MaximumSpeedId2,

            MobileSignId = sign.MobileSignId,

            NonTsmCompliant = sign.IsNonTSMCompliant,

            IsRepeater = sign.IsRepeater,

            RoadWidth = sign.RoadWidth,

            MountingId = sign.PmsMountingId,

            SizeId = sign.PmsSizeId,

            StatusId = sign.PmsStatusId
        };
        #endregion

        #region Check Application Version

        /// <summary>
        /// Checks application version
        /// </summary>
        /// <param name="appVersion">Current PMS application version</param>
        /// <param name="isConnected">Internet connection exists or not</param>
        /// <returns>Application Locking state</returns>
        public async Task<ApplicationVersionInfo> CheckApplicationVersion(ApplicationVersion appVersion, bool isConnected)
        {
            // The app info is a single stored record; on first run an unlocked one is created so
            // there is always something to return, even offline.
            var appInfo = _manager.GetAppInfo();

            if (appInfo == null)
            {
                appInfo = new AppInfo()
                {
                    IsLocked = false,
                    LastVersionCheckUtc = DateTime.UtcNow.ToString()
                };
                _manager.SaveAppInfo(appInfo);
            }

            // Only WebException is caught; any other exception reaches the caller. When offline or
            // when the response is unsuccessful the stored lock state is returned unchanged, so a
            // lock stays until a connected check finds no update needed.
            try
            {
                if (isConnected)
                {
                    var service = new PmsApplicationVersionServices(AppConfig.ServiceUrl);

                    var versionResponse = await service.GetApplicationVersion(AppConfig.AppCode);

                    if (versionResponse.Success)
                    {
                        var responseAppVersionData = versionResponse.Data;

                        // The comparison of the running version with the server's data is
                        // delegated to the version service.
                        var isUpdateNeeded = service.IsApplicationUpdateNeeded(appVersion, responseAppVersionData);

                        if (isUpdateNeeded)
                        {
                            appInfo.IsLocked = true;
                            appInfo.Description = responseAppVersionData.Description;
                            appInfo.LockedOn = DateTime.UtcNow.DateTimeToString();
                        }
                        else if (appInfo.IsLocked)
                        {
                            // The lock is cleared only when one was set; an unlocked record just
                            // gets its check time refreshed.
                            appInfo.IsLocked = false;
                            appInfo.Description = null;
                            appInfo.LockedOn = null;
                        }

                        // The check time moves only after a successful response.
                        appInfo.LastVersionCheckUtc = DateTime.UtcNow.DateTimeToString();
                        _manager.SaveAppInfo(appInfo);
                    }
                }
            }
            catch (WebException ex)
            {
                _pmsLog.Error("GetAppVersionInfo", "Exception occured: " + ex.Message);
            }

            return appInfo.ToApplicationVersionInfo();
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// Takes the encrypted pair produced by AuthenticateUser. It returns true once every stage
        /// completes; any failure surfaces as an exception instead of a false result.
        /// </summary>
        public async Task<bool> DoSync(byte[] encryptedUsernamePassword)
        {
            _pmsLog.Debug(_tag, "DoSync - started");

            // decrypt username and password
            var decryptedUsernamePassword = _pmsCryptographyServices.DecryptUsernamePassword(encryptedUsernamePassword);
            // The decrypted array holds the username at index 0 and the password at index 1.
            var username = decryptedUsernamePassword[0];
            var password = decryptedUsernamePassword[1];

            // validate user
            var user = GetLocalUser(username);

            // Credentials are re-checked on the server for every sync; a rejection locks the local
            // user, which blocks offline login until the next successful online login.
            var authData = await _webServices.AuthenticateUser(username, password);
            if (!authData.Success)
            {
                // The user may be null if no local record exists for this username; LockLocalUser
                // ignores null.
                LockLocalUser(user);
                throw new PmsAuthenticateUserException("Authentication Failed while trying to sync", authData.ErrorCode);
            }

            // With no history, AppConfig.StartDate is used and a history record is saved at once,
            // so the record exists even if a later stage fails.
            var lastSyncDateTimeUtc = AppConfig.StartDate;
            var syncHistory = _manager.GetSyncHistory();
            if (syncHistory == null)
            {
                syncHistory = new SyncHistory
                {
                    UserId = user.Id,
                    LastSyncDateUtc = lastSyncDateTimeUtc.DateTimeToString()
                };
                _manager.SaveSyncHistoryItem(syncHistory);
            }
            else
            {
                // The stored string is parsed with DateTime.TryParse, which uses the current
                // culture; an unparseable value stops the sync before any network work.
                var isValidDate = DateTime.TryParse(syncHistory.LastSyncDateUtc, out lastSyncDateTimeUtc);
                if (!isValidDate)
                {
                    throw new PmsSyncException("Not valid DateTime value for the LastSync");
                }

                // ToUniversalTime treats a value of Local or Unspecified kind as local time and
                // converts it; a value already of Utc kind is left as is.
                lastSyncDateTimeUtc = lastSyncDateTimeUtc.ToUniversalTime();
            }
            _pmsLog.Debug(_tag, "DoSync - Last Sync DateTime: " + lastSyncDateTimeUtc.DateTimeToString());


            // A second authenticate call stores the token cookie; it returns true or throws, so
            // the block below runs whenever no exception occurs.
            var tokenAcquired = await GetPmsTokenForUser(username, password);
            if (tokenAcquired)
            {
                // download and save metadata (side-column)
                try
                {
                    // Metadata runs first, so a failure here stops the sync before any sign leaves
                    // the device.
                    if (!await DownloadMetadata(lastSyncDateTimeUtc))
                        throw new PmsMetadataException("Download Metadata Failed");
                }
                catch (Exception ex)
                {
                    // Both a false result and any exception become PmsMetadataException carrying
                    // the inner message and exception.
                    throw new PmsMetadataException(ex.Message, ex);
                }

                // upload signs
                try
                {
                    // Uploads run before the download, and the sync time is advanced only after
                    // the download succeeds, so a failed upload or download leaves the same start
                    // time for the next run.
                    if (!await UploadSignsToPms(user.Id))
                        throw new PmsUploadSignException("Upload Signs Failed");
                }
                catch (Exception ex)
                {
                    throw new PmsUploadSignException(ex.Message, ex);
                }

                // download signs
                try
                {
                    // The new sync time is the string the server returns, stored verbatim and
                    // parsed again by TryParse on the next sync.
                    var updatedLastSyncDateTime = await DownloadSignsFromPms(lastSyncDateTimeUtc);
                    syncHistory.UserId = user.Id;
                    syncHistory.LastSyncDateUtc = updatedLastSyncDateTime;
                    _manager.SaveSyncHistoryItem(syncHistory);

                    _pmsLog.Debug(_tag, "DoSync - Updated Last Sync DateTime: " + updatedLastSyncDateTime);
                }
                catch (Exception ex)
                {
                    throw new PmsDownloadSignsException(ex.Message, ex);
                }
            }

            return true;
        }

        /// <summary>
        /// For each pending sign of the user: a deleted sign that has a server id is deleted
        /// remotely and marked uploaded, a deleted sign with no server id is skipped, and any other
        /// sign is sent with its unsent images. The first failure throws and ends the loop, leaving
        /// earlier signs already saved as uploaded. It returns true whenever it finishes.
        /// </summary>
        private async Task<bool> UploadSignsToPms(int userId)
        {
            _pmsLog.Debug(_tag, "UploadSignsToPms - started");

            var pendingUploads = GetPendingSignsByUserId(userId).ToList();
            _pmsLog.Debug(_tag, "UploadSignsToPms - Count of pending uploads: " + pendingUploads.Count);
            foreach (var pendingUpload in pendingUploads)
            {
                if (pendingUpload.IsDeleted)
                {
                    // PmsId is nullable; a null compared with > 0 is false, so never-uploaded
                    // deleted signs skip the remote call.
                    if (pendingUpload.PmsId > 0)
                    {
                        var isSuccess = await DeleteSignFromPms(pendingUpload.PmsId);
                        if (isSuccess)
                        {
                            pendingUpload.IsUploaded = true;
                            _manager.SaveSignItem(pendingUpload);
                        }
                    }
                }
                else
                {
                    var capturedImages = GetSignImages(pendingUpload.Id).ToList();

                    // Only images with PmsId <= 0, ones the server has not acknowledged, are
                    // attached; the stored capture path is sent as the file name.
                    foreach (var capturedImage in
                            capturedImages.Where(p => p.PmsId <= 0))
                    {
                        var byteArray = _pmsFileTools.GetImageBytes(capturedImage.CapturedImagePath);

                        pendingUpload.Attachments.Add(new SignAttachment
                        {
                            ContentType = "image/jpeg",
                            Data = byteArray,
                            FileName = capturedImage.CapturedImagePath,
                            MobileSignAttachmentId = capturedImage.MobileSignAttachmentId
                        });
                    }

                    var pmsId = await UploadSignToPms(pendingUpload);
                    // Marked uploaded on every non-throwing result, including the "does not exist"
                    // case where the sign was also flagged deleted.
                    pendingUpload.IsUploaded = true;

                    // An update returns -1, so the existing PmsId is kept; a create returning 57
                    // sets PmsId to 57.
                    if (pmsId > 0)
                    {
                        pendingUpload.PmsId = pmsId;
                    }

                    // The syncing user becomes the sign's modifier, which is the field
                    // GetSigns(userId) filters on.
                    pendingUpload.ModifiedById = userId;
                    _manager.SaveSignItem(pendingUpload);
                }
            }

            return true;
        }

        /// <summary>
        /// The response tuple holds deleted server ids in Item1, changed signs in Item2 and the new
        /// sync time string in Item3. The start time is sent in round-trip "o" format. Updates are
        /// applied before deletions, so a sign listed in both ends up marked deleted.
        /// </summary>
        private async Task<string> DownloadSignsFromPms(DateTime lastSyncDateTimeUtc)
        {
            _pmsLog.Debug(_tag, "DownloadSignsFromPms - started");

            var downloadResponseData = await _webServices.GetSpeedSigns(lastSyncDateTimeUtc.ToString("o"));
            // Materialised once so the signs are not enumerated again during matching.
            var downloadedSigns = downloadResponseData.Item2 as Sign[] ?? downloadResponseData.Item2.ToArray();

            _pmsLog.Debug(_tag,
                "DownloadSignsFromPms - Count of downloaded signs from PMS: " + downloadedSigns.Count().ToString());

            ManageUpdatedSigns(downloadedSigns);

            ManageDeletedSigns(downloadResponseData.Item1);

            return downloadResponseData.Item3;
        }

        /// <summary>
        /// Marks local signs whose server ids were deleted remotely as deleted rather than removing
        /// them; this runs outside any transaction and tolerates a null result from the manager.
        /// </summary>
        private void ManageDeletedSigns(IEnumerable<int> deletedSignPmsIds)
        {
            _pmsLog.Info(_tag, "ManageDeletedSigns - started - count of collection: " + deletedSignPmsIds.Count().ToString());

            var listForDeletion = _manager.GetDeletedSignsByPmsId(deletedSignPmsIds.ToArray())?.ToList();

            _pmsLog.Info(_tag, "ManageDeletedSigns - count of signs to delete: " + listForDeletion?.Count.ToString());

            if (listForDeletion != null)
                foreach (var sign in listForDeletion)
                {
                    sign.IsDeleted = true;
                    _manager.SaveSignItem(sign);
                }

            _pmsLog.Info(_tag, "ManageDeletedSigns - finished");
        }

        /// <summary>
        /// Merges each downloaded sign into the local store inside one transaction. A sign is
        /// matched by MobileSignId, falling back to PmsId; a match supplies the local Id, modifier
        /// and missing MobileSignId, and an unmatched sign is saved as a new row. Its images are
        /// then reconciled against the server's image list.
        /// </summary>
        private void ManageUpdatedSigns(Sign[] downloadedSigns)
        {
            _pmsLog.Info(_tag, "ManageUpdatedSigns - started");

            // Candidate keys are collected first so all local signs are read once and filtered in
            // memory instead of querying per sign.
            var mobileSignIds = downloadedSigns.Where(p => p.MobileSignId != null && p.MobileSignId != Guid.Empty).Select(p => p.MobileSignId.Value).ToList();
            var signPmsIDs = downloadedSigns.Where(p => p.PmsId > 0).Select(p => p.PmsId).ToList();
            var localSigns= _manager.GetSigns().ToList().Where(p =>  
            (p.MobileSignId != null && mobileSignIds.Contains(p.MobileSignId.Value)) 
            || ((p.PmsId > 0) && (signPmsIDs.Contains(p.PmsId)))).ToList();
            var counter = 0;
            var totalCount = downloadedSigns.Count();
            _manager.BeginTransaction();
            try
            {
                foreach (var sign in downloadedSigns)
                {
                    counter++;

                    Sign localSign;
                    // we did not store Pms.Id before firt sync with PMS 
                    if (sign.MobileSignId != null && sign.MobileSignId.Value != Guid.Empty)
                    {
                        // SingleOrDefault throws if two local signs share the key; that exception
                        // rolls back the whole batch.
                        localSign = localSigns.SingleOrDefault(p => p.MobileSignId == sign.MobileSignId);
                        if (localSign == null)
                        {
                            // No match by MobileSignId still allows a match by server id.
                            localSign = localSigns.SingleOrDefault(p => p.PmsId == sign.PmsId);
                        }
                    }
                    // we could have this situation after syncing two phones we have sign without any ID
                    else
                    {
                        localSign = localSigns.SingleOrDefault(p => p.PmsId == sign.PmsId);
                    }

                    var imagesToSave = new List<SignImage>();
                    if (localSign != null)
                    {
                        // The local Id is copied onto the downloaded object so the save applies to
                        // the existing local row and its images can be found by that Id.
                        sign.Id = localSign.Id;
                        // The local modifier is kept, which keeps the sign visible to
                        // GetSigns(userId) for the same user.
                        sign.ModifiedById = localSign.ModifiedById;
                        if (!sign.MobileSignId.HasValue)
                        {
                            sign.MobileSignId = localSign.MobileSignId;
                        }

                        // Images are read before the save; for an unmatched sign the list stays
                        // empty.
                        imagesToSave = GetSignImages(sign.Id).ToList();
                    }

                    _pmsLog.Debug(_tag,
                        $"ManageUpdatedSigns - ({counter}/{totalCount}) signId = {sign.Id}; mobileSignId = {sign.MobileSignId}");

                    _manager.SaveSignItem(sign);

                    // Images the server once acknowledged (PmsId > 0) but no longer lists are
                    // deleted locally; for example local PmsIds 4 and 7 against a server list of 4
                    // delete the row with 7. Images not yet uploaded (PmsId <= 0) are kept.
                    var localSignImagesPmsId = imagesToSave.Where(t => t.PmsId > 0).Select(t => t.PmsId);

                    var serverPmsIds = sign.Images.Select(t => t.PmsId);
                    var removedImagePmsIds = localSignImagesPmsId.Where(t => !serverPmsIds.Contains(t)).ToList();

                    // The images are read again from the manager after the sign was saved, rather
                    // than reusing imagesToSave.
                    var existingImages = _manager.GetSignImages(sign.Id);
                    foreach (var image in existingImages.Where(p => p.PmsId > 0 && removedImagePmsIds.Contains(p.PmsId)))
                    {
                        _manager.DeleteImage(image.Id);
                    }

                    foreach (var signAttachment in sign.Images)
                    {
                        SignImage img = null;

                        // Without a mobile attachment id the server image is matched by thumbnail
                        // name, ignoring case under the current culture; otherwise by mobile
                        // attachment id. A match is updated with the server values, and no match
                        // inserts a new image row for the sign.
                        if (signAttachment.MobileSignAttachmentId == Guid.Empty)
                        {
                            img = imagesToSave.SingleOrDefault(p =>
                                string.Equals(p.PmsThumbnailName, signAttachment.PmsThumbnailName,
                                    StringComparison.CurrentCultureIgnoreCase));
                        }
                        else
                        {
                            img =
                                imagesToSave.SingleOrDefault(p =>
                                    p.MobileSignAttachmentId == signAttachment.MobileSignAttachmentId);
                        }

                        if (img != null)
                        {
                            img.PmsThumbnailName = signAttachment.PmsThumbnailName;
                            img.PmsId = signAttachment.PmsId;

                            _manager.SaveSignImage(img);
                        }
                        else
                        {
                            var signImage = new SignImage
                            {
                                PmsThumbnailName = signAttachment.PmsThumbnailName,
                                PmsId = signAttachment.PmsId,
                                MobileSignAttachmentId = signAttachment.MobileSignAttachmentId,
                                SignId = sign.Id
                            };
                            _manager.SaveSignImage(signImage);
                        }
                    }
                }

                // Commit happens only after every downloaded sign is processed; any exception
                // rolls back the batch and is rethrown, so none of these sign changes are kept.
                _manager.CommitTransaction();
            }
            catch
            {
                _manager.RollbackTransaction();
                throw;
            }

            _pmsLog.Info(_tag, "ManageUpdatedSigns - finished");
        }

        /// <summary>
        /// All five downloads finish before any local write, so a failed request leaves local
        /// metadata untouched. The results are then upserted by PmsId in one transaction that is
        /// rolled back on any error. It returns true or throws.
        /// </summary>
        private async Task<bool> DownloadMetadata(DateTime lastSyncDateTimeUtc)
        {
            _pmsLog.Debug(_tag, "DownloadMetadata - started");

            // download side column data
            _pmsLog.Debug(_tag, "DownloadMetadata - downloading Statuses and Limits");
            var statusLimitsResult = await _webServices.GetStatusSpeedLimit(lastSyncDateTimeUtc);

            _pmsLog.Debug(_tag, "DownloadMetadata - downloading Sizes");
            var sizes = await _webServices.GetSizes(lastSyncDateTimeUtc);

            _pmsLog.Debug(_tag, "DownloadMetadata - downloading Mountings");
            var mountings = await _webServices.GetMountings(lastSyncDateTimeUtc);

            _pmsLog.Debug(_tag, "DownloadMetadata - downloading Maintenance Issues");

            var maintenanceIssues = await _webServices.GetMaintenanceIssues(lastSyncDateTimeUtc);

            _pmsLog.Debug(_tag, "DownloadMetadata - downloading Maintenance Priorities");

            var maintenancePriorities = await _webServices.GetMaintenancePriorities(lastSyncDateTimeUtc);

            // get local metadata
            var localStatuses = GetStatuses().ToList();
            var localStatusSpeedLimits = GetSpeedSignLimits().ToList();

            // add\update downloaded metadata
            _pmsLog.Debug(_tag, "DownloadMetadata - Count of downloaded Statuses: " + statusLimitsResult.Keys.Count);

            _manager.BeginTransaction();
            try
            {
                foreach (var status in statusLimitsResult.Keys)
                {
                    // A local match by server id lends its Id to the downloaded item, so saving it
                    // targets the existing row.
                    var s = localStatuses.SingleOrDefault(p => p.PmsId == status.PmsId);
                    if (s != null)
                    {
                        status.Id = s.Id;
                    }

                    _manager.SaveStatusItem(status);

                    _pmsLog.Debug(_tag,
                        $"DownloadMetadata - Count of downloaded Limits of status '{status.Name}': {statusLimitsResult[status].Length}");
                    foreach (var statusSpeedLimit in statusLimitsResult[status])
                    {
                        // A limit is matched on its status's server id and its speed id, so limit
                        // rows refer to statuses by PmsId, not by local Id.
                        var l = localStatusSpeedLimits.SingleOrDefault(p =>
                            p.StatusId == status.PmsId && p.PmsSpeedId == statusSpeedLimit.PmsSpeedId);
                        if (l != null)
                        {
                            statusSpeedLimit.Id = l.Id;
                        }

                        // Only limits with no local match are saved; matched ones are not
                        // rewritten. For example, if status PmsId 3 already has speed id 5 stored,
                        // a downloaded limit for 3 and 5 is skipped.
                        if (statusSpeedLimit.Id == 0)
                            _manager.SaveStatusSpeedLimitItem(statusSpeedLimit);
                    }
                }

                // Sizes, mountings, maintenance issues and priorities are each merged the same
                // way: match by PmsId, take the local Id, then save.
                var sizesArr = sizes as Size[] ?? sizes.ToArray();
                var localSizes = GetSizes().ToList();
                _pmsLog.Debug(_tag,
                    "DownloadMetadata - Count of downloaded Sizes: " + sizesArr.Count().ToString());

                foreach (var size in sizesArr)
                {
                    var s = localSizes.SingleOrDefault(p => p.PmsId == size.PmsId);
                    if (s != null)
                    {
                        size.Id = s.Id;
                    }

                    _manager.SaveSizeItem(size);
                }

                var mountingsArr = mountings as Mounting[] ?? mountings.ToArray();
                var localMountings = GetMountings().ToList();
                _pmsLog.Debug(_tag,
                    "DownloadMetadata - Count of downloaded Mountings: " + mountingsArr.Count().ToString());

                foreach (var mounting in mountingsArr)
                {
                    var m = localMountings.SingleOrDefault(p => p.PmsId == mounting.PmsId);
                    if (m != null)
                    {
                        mounting.Id = m.Id;
                    }

                    _manager.SaveMountingItem(mounting);
                }

                var maintenanceIssueArr = maintenanceIssues as MaintenanceIssue[] ?? maintenanceIssues.ToArray();
                var localMaintenanceIssues = GetMaintenanceIssues().ToList();
                _pmsLog.Debug(_tag,
                    "DownloadMetadata - Count of downloaded Maintenance Issues: " + maintenanceIssueArr.Count().ToString());

                foreach (var maintenanceIssue in maintenanceIssueArr)
                {
                    var m = localMaintenanceIssues.SingleOrDefault(p => p.PmsId == maintenanceIssue.PmsId);
                    if (m != null)
                    {
                        maintenanceIssue.Id = m.Id;
                    }

                    _manager.SaveMaintenanceIssueItem(maintenanceIssue);
                }

                var maintenancePrioritiesArr = maintenancePriorities as MaintenancePriority[] ??
                                               maintenancePriorities.ToArray();
                var localMaintenancePriorities = GetMaintenancePriorities().ToList();
                _pmsLog.Debug(_tag,
                    "DownloadMetadata - Count of downloaded Maintenance Priorities: " +
                    maintenancePrioritiesArr.Count().ToString());

                foreach (var maintenancePriority in maintenancePrioritiesArr)
                {
                    var m = localMaintenancePriorities.SingleOrDefault(p => p.PmsId == maintenancePriority.PmsId);
                    if (m != null)
                    {
                        maintenancePriority.Id = m.Id;
                    }

                    _manager.SaveMaintenancePriorityItem(maintenancePriority);
                }

                _manager.CommitTransaction();
            }
            catch
            {
                _manager.RollbackTransaction();
                throw;
            }

            return true;
        }

        #endregion

        #region GetData

        public IEnumerable<Status> GetStatuses()
        {
            return _manager.GetStatuses();
        }

        /// <summary>
        /// Throws ArgumentException when no status has this server id; the same server id is then
        /// used to read its limits.
        /// </summary>
        public IEnumerable<StatusSpeedLimit> GetSpeedSignLimits(int pmsStatusId)
        {
            var status = _manager.GetStatusByPmsId(pmsStatusId);
            if (status == null)
            {
                _pmsLog.Debug(_tag, "GetSpeedSignLimits - Status was not found with id = " + pmsStatusId);
                throw new ArgumentException("Status was not found");
            }

            return _manager.GetSpeedSignLimits(pmsStatusId);
        }

        public IEnumerable<StatusSpeedLimit> GetSpeedSignLimits() => _manager.GetSpeedSignLimits();

        public IEnumerable<Size> GetSizes()
        {
            return _manager.GetSizes();
        }

        public IEnumerable<Mounting> GetMountings()
        {
            return _manager.GetMountings();
        }

        public IEnumerable<MaintenanceIssue> GetMaintenanceIssues()
        {
            return _manager.GetMaintenanceIssues();
        }

        public IEnumerable<MaintenancePriority> GetMaintenancePriorities()
        {
            return _manager.GetMaintenancePriorities();
        }

        #endregion

        #region User manipulation methods

        public IEnumerable<User> GetLocalUsers()
        {
            return _manager.GetUsers();
        }

        /// <summary>
        /// Unlike GetLocalUser(string), a missing user here throws PmsLocalUserNotFoundException
        /// instead of returning null.
        /// </summary>
        public User GetLocalUser(byte[] usernamePasswordHash)
        {
            if (usernamePasswordHash == null)
            {
                throw new ArgumentException("Hash cannot be null");
            }

            var user = _manager.GetUser(usernamePasswordHash);
            if (user == null)
            {
                throw new PmsLocalUserNotFoundException("Local user not found");
            }
            return user;
        }

        /// <summary>
        /// A null user is ignored, so callers may pass a lookup result without checking it.
        /// </summary>
        private void LockLocalUser(User user)
        {
            if (user != null)
            {
                user.IsLocked = true;
                _manager.SaveUserItem(user);
            }
        }

        /// <summary>
        /// A null username throws; an unknown username returns the manager's result, which the web
        /// sign-in path treats as null and handles by creating a new user.
        /// </summary>
        public User GetLocalUser(string username)
        {
            const string methodName = "GetLocalUser";

            _pmsLog.Info(methodName, "started");

            if (username == null)
            {
                _pmsLog.Error(methodName, "Username-Password-Hash cannot be null");
                throw new PmsLocalUserNotFoundException("Local user not found");
            }

            return _manager.GetUser(username);
        }

        #endregion

        #region Sign manipulation

        /// <summary>
        /// Gives a sign a MobileSignId and a creation time when missing, flags edits to a sign
        /// already on the server (local Id and PmsId both set) as not uploaded so the next sync
        /// sends them, then saves the sign and its new images.
        /// </summary>
        public void SaveSign(Sign sign)
        {
            _pmsLog.Debug(_tag, "SaveSign - started.");
            if (sign == null)
            {
                _pmsLog.Error(_tag, "SaveSign - sign cannot be null");
                throw new PmsSaveSignLocalException("Sign cannot be null");
            }

            if (sign.MobileSignId == null || sign.MobileSignId == Guid.Empty)
            {
                sign.MobileSignId = Guid.NewGuid();
            }

            if (string.IsNullOrEmpty(sign.CreatedOnUtc))
            {
                // The creation time uses the round-trip "o" format in UTC.
                sign.CreatedOnUtc = DateTime.UtcNow.ToString("o");
            }

            // after update set IsUploaded = false if sign was already uploaded
            if (sign.Id > 0 && sign.PmsId > 0)
            {
                sign.IsUploaded = false;
            }

            _manager.SaveSignItem(sign);

            // Only images with Id <= 0 are saved, after the sign, so they take the sign's Id;
            // images already stored are left alone.
            foreach (var signImage in sign.Images.Where(p => p.Id <= 0))
            {
                signImage.SignId = sign.Id;
                if (signImage.MobileSignAttachmentId == Guid.Empty)
                {
                    signImage.MobileSignAttachmentId = Guid.NewGuid();
                }

                _pmsLog.Debug(_tag, "SaveSign - sign id = " + sign.Id + ", mobile sign attachment id = " + signImage.MobileSignAttachmentId);

                _manager.SaveSignImage(signImage);
            }
        }

        /// <summary>
        /// Materialised into a list, so later filtering does not read the store again.
        /// </summary>
        public IEnumerable<Sign> GetSigns() => _manager.GetSigns().ToList();

        /// <summary>
        /// Filters in memory on ModifiedById, the user who last changed each sign.
        /// </summary>
        public IEnumerable<Sign> GetSigns(int userId) => GetSigns().Where(p => p.ModifiedById == userId);

        /// <summary>
        /// Throws ArgumentException when the user id is unknown, before asking the manager for
        /// pending signs.
        /// </summary>
        public IEnumerable<Sign> GetPendingSignsByUserId(int userId)
        {
            var user = GetLocalUsers().SingleOrDefault(p => p.Id == userId);
            if (user == null)
            {
                _pmsLog.Debug(_tag, "GetPendingSignsByUserId - User was not found with id = " + userId);
                throw new ArgumentException("User was not found");
            }

            return _manager.GetPendingSigns(userId);
        }

        public Sign GetSign(int id) => _manager.GetSign(id);

        public IEnumerable<SignImage> GetSignImages(int signId)
        {
            var signExist = GetSign(signId);
            return _manager.GetSignImages(signId);
        }

        /// <summary>
        /// A sign known to the server is deleted logically through SaveSign, which also clears
        /// IsUploaded, so the next UploadSignsToPms deletes it remotely. A local-only sign is
        /// removed with its images inside a transaction. An unknown user throws; otherwise it
        /// returns true.
        /// </summary>
        public bool DeleteSign(int signId, int userId)
        {
            _pmsLog.Debug(_tag, "DeleteSign - Delete from local serivice id " + signId);

            var sign = GetSign(signId);
            var user = _manager.GetUser(userId);
            if (user == null)
            {
                _pmsLog.Error(_tag, "DeleteSign - User was not found with id = " + userId);
                throw new ArgumentException("User was not found");
            }
            if (sign.PmsId > 0)
            {
                _pmsLog.Debug(_tag, "DeleteSign - Logical delete for signId = " + signId);

                sign.IsDeleted = true;
                sign.DeletedOnUtc = DateTime.UtcNow.DateTimeToString();
                sign.ModifiedById = userId;
                SaveSign(sign);
            }
            else
            {
                _pmsLog.Debug(_tag, "DeleteSign - Physical delete for signId = " + signId);

                // Image rows are deleted before the sign row, and the transaction commits once
                // both are done.
                _manager.BeginTransaction();
                var images = GetSignImages(sign.Id);
                foreach (var image in images)
                {
                    _manager.DeleteImage(image.Id);
                }

                _manager.DeleteSign(sign.Id);
                _manager.CommitTransaction();
            }

            return true;
        }

        #endregion

        #region Attachment

        /// <summary>
        /// Fetches attachment bytes directly from the server without storing them; by default the
        /// thumbnail is requested.
        /// </summary>
        public async Task<byte[]> GetSignAttachment(int attachmentPmsId, bool isThumbnail = true)
        {
            return await _webServices.GetSignAttachment(attachmentPmsId, isThumbnail);
        }

        #endregion
    }
}
