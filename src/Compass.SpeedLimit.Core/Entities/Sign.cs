/*
 * Maps a speed-limit sign to tbl_sign. It holds the sign's location, its status and speed ids,
 * optional size, mounting and maintenance ids, sync and delete flags, and timestamps stored as
 * text. Images and Attachments are marked Ignore, so sqlite-net neither stores nor loads them, and
 * other code has to fill them. The constructor sets both to empty lists, so callers can add items
 * without a null check.
 */
using Compass.SpeedLimit.Core.Entities.RefEntities;
using Compass.SpeedLimit.Core.Models;
using SQLite;
using System;
using System.Collections.Generic;

namespace Compass.SpeedLimit.Core.Entities
{
	[Table("tbl_sign")]
	public class Sign : BaseEntity
	{
		public Sign()
		{
			this.Images = new List<SignImage>();
			this.Attachments = new List<SignAttachment>();
		}

		/// <summary>
		/// The column is nullable but unique. SQLite treats NULLs as distinct in a unique index, so
		/// many rows may have no PMS id, while each non-null id can appear only once.
		/// </summary>
		[Column("pms_id"), Unique]
		public int? PmsId { get; set; }

		[Column("is_uploaded")]
		public bool IsUploaded { get; set; }

		[Column("is_deleted")]
		public bool IsDeleted { get; set; }

		[Column("deleted_on_utc")]
		public string DeletedOnUtc { get; set; }

		[Column("modified_by_id")]
		public int ModifiedById { get; set; }

		[Column("modified_on")]
		public string ModifiedOnUtc { get; set; }

		[Column("maximum_speed1_id")]
		public int MaximumSpeedId1 { get; set; }

		/// <summary>
		/// MaximumSpeedId1 is required and MaximumSpeedId2 is optional. This matches maxSpeedId1
		/// and maxSpeedId2 in the request models.
		/// </summary>
		[Column("maximum_speed2_id")]
		public int? MaximumSpeedId2 { get; set; }

		[Column("latitude")]
		public double Latitude { get; set; }

		[Column("longitude")]
		public double Longitude { get; set; }

		[Column("pms_status_id")]
		public int PmsStatusId { get; set; }

		[Column("pms_size_id")]
		public int? PmsSizeId { get; set; }

		[Column("description")]
		public string Description { get; set; }

		[Column("is_repeater")]
		public bool IsRepeater { get; set; }

		[Ignore]
		public List<SignAttachment> Attachments { get; set; }

		[Ignore]
		public IEnumerable<SignImage> Images { get; set; }

		[Column("is_non_tsm_compliant")]
		public bool IsNonTSMCompliant { get; set; }

		[Column("mobile_sign_id")]
		public Guid? MobileSignId { get; set; }

		[Column("pms_mounting_id")]
		public int? PmsMountingId { get; set; }

		[Column("pms_maintenance_issue_id")]
		public int? PmsMaintenanceIssueId { get; set; }

		[Column("pms_maintenance_priority_id")]
		public int? PmsMaintenancePriorityId { get; set; }

		[Column("road_width")]
		public double? RoadWidth { get; set; }

		[Column("created_on_utc")]
		public string CreatedOnUtc { get; set; }

		[Column("is_location_adjusted")]
		public bool IsLocationAdjusted { get; set; }
	}
}
