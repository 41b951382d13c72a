/*
 * Reply that lists maintenance issue options. Each entry pairs a label with a maintenanceIssueId,
 * which parallel Name and PmsId on the MaintenanceIssue entity. Unlike the create-sign reply, Data
 * can be replaced after construction.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class MaintenanceIssueResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public MaintenanceIssueResponseData[] Data { get; set; }

		public MaintenanceIssueResponse(bool success, MaintenanceIssueResponseData[] data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}

	[DataContract]
	public class MaintenanceIssueResponseData
	{
		[DataMember(Name = "label")]
		public string Label { get; set; }
		[DataMember(Name = "maintenanceIssueId")]
		public int MaintenanceIssueId { get; set; }
	}
}
