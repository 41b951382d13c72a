/*
 * Shared sqlite-net base class that gives every table an auto-incremented integer primary key in
 * column "id".
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	public class BaseEntity
	{
		[PrimaryKey, AutoIncrement, Column("id")]
		public int Id { get; set; }
	}
}
