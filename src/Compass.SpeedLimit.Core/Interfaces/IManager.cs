/*
 * Declares get, save and delete members for the Sign, User, Status, Size, Mounting,
 * MaintenanceIssue, MaintenancePriority, StatusSpeedLimit, SyncHistory, SignImage and AppInfo
 * types, plus three transaction members. Most reference types can be fetched either by int id or
 * by a separate pmsId. Save and delete members mostly return int; the interface leaves the meaning
 * of that int open.
 */
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using System.Collections.Generic;

namespace Compass.SpeedLimit.Core.Interfaces
{
    public interface IManager
    {
        /// <summary>
        /// Nothing here ties the transaction members to the Save and Delete calls, so any grouping
        /// of calls inside a transaction is left to the caller.
        /// </summary>
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();

        Sign GetSign(int id);
        IEnumerable<Sign> GetSigns();
        int SaveSignItem(Sign item);

        User GetUser(int id);
        /// <summary>
        /// Keyed by a byte array, the same type HashUsernamePassword returns in
        /// IPmsCryptographyServicesPcl.
        /// </summary>
        User GetUser(byte[] usernamePasswordHash);
        IEnumerable<User> GetUsers();
        int SaveUserItem(User item);
        int DeleteUserItem(int id);

        Status GetStatus(int id);
        Status GetStatusByPmsId(int pmsId);
        IEnumerable<Status> GetStatuses();
        int SaveStatusItem(Status item);
        int DeleteStatusItem(int id);

        Size GetSize(int id);
        Size GetSizeByPmsId(int pmsId);
        IEnumerable<Size> GetSizes();
        int SaveSizeItem(Size item);
        int DeleteSizeItem(int id);

        Mounting GetMounting(int id);
        Mounting GetMountingByPmsId(int pmsId);
        IEnumerable<Mounting> GetMountings();
        int SaveMountingItem(Mounting item);
        int DeleteMountingItem(int id);

        MaintenanceIssue GetMaintenanceIssue(int id);
        MaintenanceIssue GetMaintenanceIssueByPmsId(int pmsId);
        IEnumerable<MaintenanceIssue> GetMaintenanceIssues();
        int SaveMaintenanceIssueItem(MaintenanceIssue item);
        int DeleteMaintenanceIssueItem(int id);

        MaintenancePriority GetMaintenancePriority(int id);
        MaintenancePriority GetMaintenancePriorityByPmsId(int pmsId);
        IEnumerable<MaintenancePriority> GetMaintenancePriorities();
        int SaveMaintenancePriorityItem(MaintenancePriority item);
        int DeleteMaintenancePriorityItem(int id);
        int SaveStatusSpeedLimitItem(StatusSpeedLimit item);
        IEnumerable<StatusSpeedLimit> GetSpeedSignLimits();
        /// <summary>
        /// This overload filters by a pmsStatusId argument, where ISpeedLimitServices names the
        /// matching parameter statusId.
        /// </summary>
        IEnumerable<StatusSpeedLimit> GetSpeedSignLimits(int pmsStatusId);
        SyncHistory GetSyncHistoryByUserId(int userId);
        SyncHistory GetSyncHistory();
        int SaveSyncHistoryItem(SyncHistory item);
        SignImage GetSignImage(int id);
        IEnumerable<SignImage> GetSignImages(int signId);
        int SaveSignImage(SignImage item);
        IEnumerable<Sign> GetPendingSigns(int userId);
        Sign GetSignByPmsId(int deletedSignPmsId);
        void DeleteImage(int id);
        void DeleteSign(int id);
        /// <summary>
        /// Takes a whole array of PmsIds at once and returns a sequence of signs.
        /// </summary>
        IEnumerable<Sign> GetDeletedSignsByPmsId(int[] pmsIdArr);
        /// <summary>
        /// A literal null argument is ambiguous between this overload and the byte[] one, so it
        /// needs a cast to pick one.
        /// </summary>
        User GetUser(string username);
        AppInfo GetAppInfo();
        int SaveAppInfo(AppInfo appInfo);
    }
}
