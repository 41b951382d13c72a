/*
 * Maps sign size reference rows to tbl_ref_size and adds no columns beyond BaseRefEntity.
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_ref_size")]
	public class Size : BaseRefEntity
	{
	}
}
