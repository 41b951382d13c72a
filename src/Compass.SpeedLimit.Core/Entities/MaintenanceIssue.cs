/*
 * Maps maintenance issue reference rows to tbl_ref_maintenance_issue and adds no columns beyond
 * BaseRefEntity.
 */
using SQLite;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_ref_maintenance_issue")]
	public class MaintenanceIssue : BaseRefEntity
	{
	}
}
