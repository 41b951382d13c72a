/*
 * Stores the app's local data in one SQLite database through the sqlite-net connection it is
 * given. It offers typed reads and writes for signs, users, reference lists, speed-limit links,
 * sync history, sign images and app info. The constructor makes sure all eleven tables exist
 * before any other call. Each public method forwards to one of four generic helpers or runs a
 * query straight on _db. Writes can be grouped by calling BeginTransaction, then CommitTransaction
 * or RollbackTransaction on the same instance, since every method shares the one connection.
 */
using System.Collections.Generic;
using System.Linq;
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Interfaces;
using SQLite;

namespace Compass.SpeedLimit.Core.BLL
{
	public class Manager : IManager
	{
		/// <summary>
		/// Shared by every method; the connection comes from the caller and is never closed here.
		/// </summary>
		private readonly SQLiteConnection _db;

		public Manager(SQLiteConnection connection)
		{
			_db = connection;
			// CreateTable only creates a table that is missing, so calling it on each start keeps
			// the rows already stored.
			_db.CreateTable<Sign>();
			_db.CreateTable<User>();
			_db.CreateTable<Status>();
			_db.CreateTable<Size>();
			_db.CreateTable<Mounting>();
			_db.CreateTable<MaintenanceIssue>();
			_db.CreateTable<MaintenancePriority>();
			_db.CreateTable<StatusSpeedLimit>();
			_db.CreateTable<SyncHistory>();
			_db.CreateTable<SignImage>();
			_db.CreateTable<AppInfo>();
		}

		#region Helpers

		/// <summary>
		/// Returns null when no row has the id; sqlite-net turns the lambda into SQL.
		/// </summary>
		private T Get<T>(int id) where T : BaseEntity, new() => _db.Table<T>().FirstOrDefault(p => p.Id == id);

		private T GetByPmsId<T>(int pmsId) where T : BaseRefEntity, new() => _db.Table<T>().FirstOrDefault(p => p.PmsId == pmsId);

		/// <summary>
		/// Id 0 marks an unsaved item, which is inserted; any other Id updates that row. The Id is
		/// read after the write, so for an insert it is whatever value Insert leaves in the item.
		/// </summary>
		private int Save<T>(T item) where T : BaseEntity
		{
			if (item.Id != 0)
			{
				_db.Update(item);
			}
			else
			{
				_db.Insert(item);
			}
			return item.Id;
		}

		/// <summary>
		/// Returns the number of rows sqlite-net reports as removed, so 0 when no row had the id.
		/// </summary>
		private int Delete<T>(int id) where T : BaseEntity => _db.Delete<T>(id);

		#endregion

		public void BeginTransaction() => _db.BeginTransaction();
		public void CommitTransaction() => _db.Commit();
		public void RollbackTransaction() => _db.Rollback();

		public Sign GetSign(int id) => Get<Sign>(id);
		/// <summary>
		/// Signs flagged IsDeleted are left out here, but GetSign, GetPendingSigns and
		/// GetSignByPmsId still return them.
		/// </summary>
		public IEnumerable<Sign> GetSigns() => _db.Table<Sign>().Where(p => !p.IsDeleted).ToList();
		public int SaveSignItem(Sign item) => Save(item);
		/// <summary>
		/// Returns signs not yet uploaded whose last change was made by userId.
		/// </summary>
		public IEnumerable<Sign> GetPendingSigns(int userId) => _db.Table<Sign>().Where(p => !p.IsUploaded && p.ModifiedById == userId).ToList();
		public Sign GetSignByPmsId(int deletedSignPmsId) => _db.Table<Sign>().FirstOrDefault(p => p.PmsId == deletedSignPmsId);
		public void DeleteSign(int id) => Delete<Sign>(id);
		/// <summary>
		/// Every sign is loaded first, so the HasValue and array Contains tests run in memory
		/// rather than in SQL. Rows without a PmsId never match.
		/// </summary>
		public IEnumerable<Sign> GetDeletedSignsByPmsId(int[] pmsIdArr) => _db.Table<Sign>().ToList().Where(p => p.PmsId.HasValue && pmsIdArr.Contains(p.PmsId.Value)).ToList();

		public User GetUser(int id) => Get<User>(id);
		/// <summary>
		/// Loads every user and compares each stored hash byte by byte in memory. Users with no
		/// stored hash are skipped, and null comes back when none matches.
		/// </summary>
		public User GetUser(byte[] usernamePasswordHash) => _db.Table<User>().ToList().FirstOrDefault(p => p.HashedUsernamePassword != null && p.HashedUsernamePassword.SequenceEqual(usernamePasswordHash));
		public User GetUser(string username) => _db.Table<User>().FirstOrDefault(p => p.Username == username);
		public IEnumerable<User> GetUsers() => _db.Table<User>().ToList();
		public int SaveUserItem(User item) => Save(item);
		public int DeleteUserItem(int id) => Delete<User>(id);

		public Status GetStatus(int id) => Get<Status>(id);
		public Status GetStatusByPmsId(int pmsId) => GetByPmsId<Status>(pmsId);
		public IEnumerable<Status> GetStatuses() => _db.Table<Status>().ToList();
		public int SaveStatusItem(Status item) => Save(item);
		public int DeleteStatusItem(int id) => Delete<Status>(id);

		public Size GetSize(int id) => Get<Size>(id);
		public Size GetSizeByPmsId(int pmsId) => GetByPmsId<Size>(pmsId);
		public IEnumerable<Size> GetSizes() => _db.Table<Size>().ToList();
		public int SaveSizeItem(Size item) => Save(item);
		public int DeleteSizeItem(int id) => Delete<Size>(id);

		public Mounting GetMounting(int id) => Get<Mounting>(id);
		public Mounting GetMountingByPmsId(int pmsId) => GetByPmsId<Mounting>(pmsId);
		public IEnumerable<Mounting> GetMountings() => _db.Table<Mounting>().ToList();
		public int SaveMountingItem(Mounting item) => Save(item);
		public int DeleteMountingItem(int id) => Delete<Mounting>(id);

		public MaintenanceIssue GetMaintenanceIssue(int id) => Get<MaintenanceIssue>(id);
		public MaintenanceIssue GetMaintenanceIssueByPmsId(int pmsId) => GetByPmsId<MaintenanceIssue>(pmsId);
		public IEnumerable<MaintenanceIssue> GetMaintenanceIssues() => _db.Table<MaintenanceIssue>().ToList();
		public int SaveMaintenanceIssueItem(MaintenanceIssue item) => Save(item);
		public int DeleteMaintenanceIssueItem(int id) => Delete<MaintenanceIssue>(id);

		public MaintenancePriority GetMaintenancePriority(int id) => Get<MaintenancePriority>(id);
		public MaintenancePriority GetMaintenancePriorityByPmsId(int pmsId) => GetByPmsId<MaintenancePriority>(pmsId);
		public IEnumerable<MaintenancePriority> GetMaintenancePriorities() => _db.Table<MaintenancePriority>().ToList();
		public int SaveMaintenancePriorityItem(MaintenancePriority item) => Save(item);
		public int DeleteMaintenancePriorityItem(int id) => Delete<MaintenancePriority>(id);

		public int SaveStatusSpeedLimitItem(StatusSpeedLimit item) => Save(item);
		public IEnumerable<StatusSpeedLimit> GetSpeedSignLimits() => _db.Table<StatusSpeedLimit>().ToList();
		public IEnumerable<StatusSpeedLimit> GetSpeedSignLimits(int pmsStatusId) => _db.Table<StatusSpeedLimit>().Where(p => p.StatusId == pmsStatusId).ToList();

		public SyncHistory GetSyncHistoryByUserId(int userId) => _db.Table<SyncHistory>().FirstOrDefault(p => p.UserId == userId);
		/// <summary>
		/// Returns the first row, or null when the table is empty; unlike GetSyncHistoryByUserId it
		/// ignores the user.
		/// </summary>
		public SyncHistory GetSyncHistory() => _db.Table<SyncHistory>().FirstOrDefault();
		public int SaveSyncHistoryItem(SyncHistory item) => Save(item);

		public SignImage GetSignImage(int id) => Get<SignImage>(id);
		public IEnumerable<SignImage> GetSignImages(int signId) => _db.Table<SignImage>().Where(p => p.SignId == signId).ToList();
		public int SaveSignImage(SignImage item) => Save(item);
		public void DeleteImage(int id) => Delete<SignImage>(id);

		/// <summary>
		/// Returns the first row, or null before any AppInfo has been saved.
		/// </summary>
		public AppInfo GetAppInfo() => _db.Table<AppInfo>().FirstOrDefault();
		public int SaveAppInfo(AppInfo appInfo) => Save(appInfo);
	}
}
