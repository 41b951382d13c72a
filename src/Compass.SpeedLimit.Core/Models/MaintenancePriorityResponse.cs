/*
 * Reply that lists maintenance priority options. Each entry pairs a label with a
 * maintenancePriorityId, which parallel Name and PmsId on the MaintenancePriority entity. Unlike
 * the create-sign reply, Data can be replaced after construction.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class MaintenancePriorityResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public MaintenancePriorityResoponseData[] Data { get; set; }

		public MaintenancePriorityResponse(bool success, MaintenancePriorityResoponseData[] data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}

	[DataContract]
	public class MaintenancePriorityResoponseData
	{
		[DataMember(Name = "label")]
		public string Label { get; set; }
		[DataMember(Name = "maintenancePriorityId")]
		public int MaintenancePriorityId { get; set; }
	}
}
