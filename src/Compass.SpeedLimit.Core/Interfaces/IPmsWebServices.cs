/*
 * Declares asynchronous calls for authentication, creating, updating and deleting signs,
 * downloading attachments, and fetching reference data. The reference fetches take the last sync
 * time as a DateTime. GetSpeedSigns takes it as a string, so the caller formats it.
 */
using Compass.Pms.Authentication.Models;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Models;
using SimpleResponse = Compass.SpeedLimit.Core.Models.SimpleResponse;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Compass.SpeedLimit.Core.Interfaces
{
    public interface IPmsWebServices
    {
        Task<AuthenticateUserResponse> AuthenticateUser(string username, string password);

        Task<CreateSignResponse> CreateSign(CreateSignParameter sign);

        Task<CreateSignResponse> UpdateSign(UpdateSignParameter sign);

        /// <summary>
        /// isThumbnail defaults to true, so a call that omits it asks for the thumbnail form.
        /// </summary>
        Task<byte[]> GetSignAttachment(int attachmentPmsId, bool isThumbnail = true);


        Task<SimpleResponse> DeleteSign(int? signId);

        Task<Dictionary<Status, StatusSpeedLimit[]>> GetStatusSpeedLimit(DateTime lastSyncDateTime);

        Task<IEnumerable<Size>> GetSizes(DateTime lastSyncDateTime);

        Task<IEnumerable<Mounting>> GetMountings(DateTime lastSyncDateTime);

        Task<IEnumerable<MaintenanceIssue>> GetMaintenanceIssues(DateTime lastSyncDateTime);

        Task<IEnumerable<MaintenancePriority>> GetMaintenancePriorities(DateTime lastSyncDateTime);


        /// <summary>
        /// The tuple items are unnamed: in order, a sequence of ints, the signs and a string.
        /// </summary>
        Task<Tuple<IEnumerable<int>, IEnumerable<Sign>, string>> GetSpeedSigns(string lastSyncDateTimeUtcIso);
    }
}
