/*
 * Records a user id and that user's last sync date, kept as a text column in tbl_sync_history.
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_sync_history")]
	public class SyncHistory : BaseEntity
	{
		[Column("user_id")]
		public int UserId { get; set; }
		[Column("last_sync_date")]
		public string LastSyncDateUtc { get; set; }
	}
}
