/*
 * Request body for creating a sign. Each property maps to the JSON key named in its DataMember,
 * including the attachment list with raw file bytes and the geometry. Because the class has
 * DataContract, Json.NET and DataContractSerializer write only the members marked DataMember.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class CreateSignParameter
	{
		[DataMember(Name = "attachments")]
		public AttachemntRequestData[] AttachemntRequestDatas { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "geometry4326")]
		public Geometry4326 Geometry4326 { get; set; }

		[DataMember(Name = "maintenanceIssueId")]
		public int? MaintenanceIssueId { get; set; }

		[DataMember(Name = "maintenancePriorityId")]
		public int? MaintenancePriorityId { get; set; }

		/// <summary>
		/// MaxSpeedId1 and StatusId are plain ints, so they are always sent, as 0 when unset. With
		/// default Json.NET settings, the nullable ids are sent as null.
		/// </summary>
		[DataMember(Name = "maxSpeedId1")]
		public int MaxSpeedId1 { get; set; }

		[DataMember(Name = "maxSpeedId2")]
		public int? MaxSpeedId2 { get; set; }

		[DataMember(Name = "mobileSignId")]
		public Guid? MobileSignId { get; set; }

		[DataMember(Name = "nonTSMCompliant")]
		public bool NonTsmCompliant { get; set; }

		[DataMember(Name = "repeater")]
		public bool IsRepeater { get; set; }

		[DataMember(Name = "roadWidth")]
		public double? RoadWidth { get; set; }

		[DataMember(Name = "signMountingId")]
		public int? MountingId { get; set; }

		[DataMember(Name = "signSizeId")]
		public int? SizeId { get; set; }

		[DataMember(Name = "statusId")]
		public int StatusId { get; set; }
	}

	[DataContract]
	public class AttachemntRequestData
	{
		[DataMember(Name = "contentType")]
		public string ContentType { get; set; }

		/// <summary>
		/// Json.NET writes a byte array as a Base64 string.
		/// </summary>
		[DataMember(Name = "data")]
		public byte[] Data { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "fileName")]
		public string FileName { get; set; }

		[DataMember(Name = "mobileAttachmentId")]
		public Guid MobileSignAttachmentId { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }
	}
}
