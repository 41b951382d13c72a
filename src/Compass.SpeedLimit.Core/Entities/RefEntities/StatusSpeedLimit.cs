/*
 * Holds one row per pairing of a PMS status with an allowed speed, with that speed's PMS id, its
 * label and its numeric value.
 */
using SQLite;
using System.Diagnostics;

namespace Compass.SpeedLimit.Core.Entities.RefEntities
{
	[DebuggerDisplay("StatusId = {StatusId}, PmsStatusSpeedId = {PmsSpeedId}, Label = {Label}, SpeedValue = {SpeedValue}")]
	[Table("tbl_status_speed_limit")]
	public class StatusSpeedLimit : BaseEntity
	{
		/// <summary>
		/// The column is pms_status_id although the property is StatusId, so raw SQL must use the
		/// column name.
		/// </summary>
		[Column("pms_status_id")]
		public int StatusId { get; set; }

		[Column("pms_speed_id")]
		public int PmsSpeedId { get; set; }
		[Column("label")]
		public string Label { get; set; }
		[Column("speed_value")]
		public int SpeedValue { get; set; }
	}
}
