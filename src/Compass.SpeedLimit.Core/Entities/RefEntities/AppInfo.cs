/*
 * Stores an application lock flag, a description and the last version-check time as text in a
 * table row, which can be turned into ApplicationVersionInfo.
 */
using Compass.SpeedLimit.Core.Entities;
using Compass.SpeedLimit.Core.Models;
using SQLite;

namespace Compass.SpeedLimit.Core.Entities.RefEntities
{
	[Table("tbl_app_info")]
	public class AppInfo : BaseEntity
	{
		[Column("is_locked")]
		public bool IsLocked { get; set; }
		[Column("description")]
		public string Description { get; set; }
		[Column("locked_on_utc")]
		public string LockedOn { get; set; }

		[Column("last_version_check_utc")]
		public string LastVersionCheckUtc { get; set; }

		/// <summary>
		/// Inverts IsLocked into IsValid, so a locked row gives false. LastVersionCheckUtc is
		/// parsed by that constructor, and LockedOn is not passed on.
		/// </summary>
		public ApplicationVersionInfo ToApplicationVersionInfo()
		{
			return new ApplicationVersionInfo(!this.IsLocked, this.LastVersionCheckUtc, this.Description);
		}
	}
}
