/*
 * Maps an image record of a sign. It holds the PMS sign id, a mobile-side attachment Guid, the
 * local capture path and file name, and a PMS thumbnail name. It also has a deleted flag and the
 * deletion time as text.
 */
using SQLite;
using System;

namespace Compass.SpeedLimit.Core.Entities.RefEntities
{
	[Table("tbl_ref_sign_image")]
	public class SignImage : BaseRefEntity
	{
		[Column("mobile_sign_attachment_id")]
		public Guid MobileSignAttachmentId { get; set; }

		[Column("sign_id")]
		public int SignId { get; set; }

		[Column("captured_image_path")]
		public string CapturedImagePath { get; set; }

		[Column("captured_image_name")]
		public string CapturedImageName { get; set; }

		[Column("pms_thumbnail_name")]
		public string PmsThumbnailName { get; set; }

		[Column("is_deleted")]
		public bool IsDeleted { get; set; }

		[Column("deleted_on_utc")]
		public string DeletedOnUtc { get; set; }
	}
}
