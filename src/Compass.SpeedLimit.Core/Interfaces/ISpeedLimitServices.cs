/*
 * Declares async calls for authentication, sign upload, version check, sync and attachment fetch.
 * It also declares synchronous reads of reference data, users and signs. DoSync takes encrypted
 * username and password bytes, the type EncryptUsernamePassword returns.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Compass.Pms.Authentication.Models;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Models;

namespace Compass.SpeedLimit.Core.Interfaces
{
    /// <summary>
    /// Interface to be implemented by services that are to be used by the platform controller.
    /// </summary>
    public interface ISpeedLimitServices
    {
        /// <summary>
        /// Returns the core User entity, whereas IPmsWebServices.AuthenticateUser returns an
        /// AuthenticateUserResponse.
        /// </summary>
        Task<User> AuthenticateUser(string username, string password);

        Task<int> UploadSignToPms(Sign sign);
        Task<ApplicationVersionInfo> CheckApplicationVersion(ApplicationVersion appVersion, bool isConnected);

        Task<bool> DoSync(byte[] encryptedUsernamePassword);

        IEnumerable<Status> GetStatuses();
        IEnumerable<StatusSpeedLimit> GetSpeedSignLimits();
        IEnumerable<StatusSpeedLimit> GetSpeedSignLimits(int statusId);
        IEnumerable<Size> GetSizes();
        IEnumerable<Mounting> GetMountings();
        IEnumerable<MaintenanceIssue> GetMaintenanceIssues();
        IEnumerable<MaintenancePriority> GetMaintenancePriorities();

        IEnumerable<User> GetLocalUsers();
        /// <summary>
        /// Takes the same byte[] key type as IManager.GetUser(byte[]).
        /// </summary>
        User GetLocalUser(byte[] usernamePasswordHash);

        void SaveSign(Sign sign);
        IEnumerable<Sign> GetSigns();
        IEnumerable<Sign> GetSigns(int userId);
        IEnumerable<Sign> GetPendingSignsByUserId(int userId);
        Sign GetSign(int id);

        IEnumerable<SignImage> GetSignImages(int signId);
        /// <summary>
        /// Unlike IManager.DeleteSign, this also takes a user id and returns a bool.
        /// </summary>
        bool DeleteSign(int signId, int userId);

        Task<byte[]> GetSignAttachment(int attachmentPmsId, bool isThumbnail = true);
    }

}
