/*
 * Local user row with a unique username, a lock flag and a required hashed credential.
 * EncryptedUsernamePassword is marked Ignore, so it exists only in memory.
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_user")]
	public class User : BaseEntity
	{
		public User()
		{
		}

		[NotNull, Column("hashed_username_password")]
		public byte[] HashedUsernamePassword { get; set; }
		[Ignore]
		public byte[] EncryptedUsernamePassword { get; set; }
		[Column("username"), Unique]
		public string Username { get; set; }

		[Column("is_locked")]
		public bool IsLocked { get; set; }
	}
}
