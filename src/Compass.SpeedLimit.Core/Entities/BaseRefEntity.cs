/*
 * Base row for reference lists that pairs the local id with a PMS-side id and a display name.
 */
using SQLite;
using System.Diagnostics;

namespace Compass.SpeedLimit.Core.Entities
{
	[DebuggerDisplay("Id = {Id}, Name = {Name}, PmsId = {PmsId}")]
	public class BaseRefEntity : BaseEntity
	{
		[Column("pms_id")]
		public int PmsId { get; set; }

		[Column("name")]
		public string Name { get; set; }
	}
}
