/*
 * Maps status reference rows to tbl_ref_status and adds no columns beyond BaseRefEntity.
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_ref_status")]
	public class Status : BaseRefEntity
	{
	}
}
