/*
 * Reply to a sign download, with the success flag and message from SimpleResponse. Its data block
 * lists the ids of deleted signs, the changed signs in full and a last-checked time. Each changed
 * sign has the same fields as CreateSignParameter plus its server signId and a last-updated time.
 * Its attachments come as metadata only, with no file bytes. Geometry4326 is also used by
 * CreateSignParameter.
 */
using System;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class DownloadSignResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public DownloadSignResponseData Data { get; set; }

		public DownloadSignResponse(bool success, DownloadSignResponseData data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}

	[DataContract]
	public class DownloadSignResponseData
	{
		[DataMember(Name = "deletedSigns")]
		public int[] DeletedSignIds { get; set; }

		/// <summary>
		/// Uses the same JSON key as the field in DownloadSignParameter, so a received value can be
		/// sent back in a later request.
		/// </summary>
		[DataMember(Name = "lastCheckedDateTimeUtc")]
		public string LastCheckedDateTimeUtc { get; set; }

		[DataMember(Name = "updatedSigns")]
		public UpdatedSignsResponseData[] UpdatedSignsResponseDatas { get; set; }
	}

	[DataContract]
	public class UpdatedSignsResponseData
	{
		[DataMember(Name = "attachments")]
		public AttachmentResponseData[] AttachmentResponseDatas { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "geometry4326")]
		public Geometry4326 Geometry4326 { get; set; }

		[DataMember(Name = "lastUpdatedDateUtc")]
		public string LastUpdatedDateUtc { get; set; }

		[DataMember(Name = "maintenanceIssueId")]
		public int? MaintenanceIssueId { get; set; }

		[DataMember(Name = "maintenancePriorityId")]
		public int? MaintenancePriorityId { get; set; }

		[DataMember(Name = "maxSpeedId1")]
		public int MaxSpeedId1 { get; set; }

		[DataMember(Name = "maxSpeedId2")]
		public int? MaxSpeedId2 { get; set; }

		[DataMember(Name = "mobileSignId")]
		public Guid? MobileSignId { get; set; }

		[DataMember(Name = "nonTSMCompliant")]
		public bool NonTsmCompliant { get; set; }

		/// <summary>
		/// The property is Repeater here but IsRepeater in CreateSignParameter; both map to the key
		/// repeater.
		/// </summary>
		[DataMember(Name = "repeater")]
		public bool Repeater { get; set; }

		[DataMember(Name = "roadWidth")]
		public double? RoadWidth { get; set; }

		[DataMember(Name = "signId")]
		public int SignId { get; set; }

		[DataMember(Name = "signMountingId")]
		public int? SignMountingId { get; set; }

		[DataMember(Name = "signSizeId")]
		public int? SignSizeId { get; set; }

		[DataMember(Name = "statusId")]
		public int StatusId { get; set; }
	}

	[DataContract]
	public class Geometry4326
	{
		[DataMember(Name = "type")]
		public string Type { get; set; }

		/// <summary>
		/// The length of the array is not checked here, so the count and order of values come from
		/// the sender.
		/// </summary>
		[DataMember(Name = "coordinates")]
		public double[] Coordinates { get; set; }
	}

	[DataContract]
	public class AttachmentResponseData
	{
		[DataMember(Name = "attachmentId")]
		public int AttachmentId { get; set; }

		[DataMember(Name = "contentType")]
		public string ContentType { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "extension")]
		public string Extension { get; set; }

		[DataMember(Name = "fileName")]
		public string FileName { get; set; }

		/// <summary>
		/// fileSize is an int, so a size above Int32.MaxValue (about 2 GB) cannot be represented.
		/// </summary>
		[DataMember(Name = "fileSize")]
		public int FileSize { get; set; }

		/// <summary>
		/// mobileAttachmentId is a Guid with the same name as the one in AttachemntRequestData and
		/// SignImage.
		/// </summary>
		[DataMember(Name = "mobileAttachmentId")]
		public Guid MobileSignAttachmentId { get; set; }

		[DataMember(Name = "isThumbnailAvailable")]
		public bool IsThumbnailAvailable { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }
	}
}
