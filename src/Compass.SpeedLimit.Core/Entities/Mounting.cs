/*
 * Maps mounting reference rows to tbl_ref_mounting and adds no columns beyond BaseRefEntity.
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_ref_mounting")]
	public class Mounting : BaseRefEntity
	{
	}
}
