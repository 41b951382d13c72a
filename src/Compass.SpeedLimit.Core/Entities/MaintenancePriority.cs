/*
 * Maps maintenance priority reference rows to tbl_ref_maintenance_priority and adds no columns
 * beyond BaseRefEntity.
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_ref_maintenance_priority")]
	public class MaintenancePriority : BaseRefEntity
	{
	}
}
