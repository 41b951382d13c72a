/*
 * Reply that groups allowed speeds by status. Each status has an id, a name and an array of
 * speeds, and each speed has a label, a numeric value and a speed id. StatusSpeedLimit holds the
 * same data flattened into one row per status and speed.
 */
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class StatusLimitResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public StatusLimitResponseData[] Data { get; set; }

		public StatusLimitResponse(bool success, StatusLimitResponseData[] data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}

	[DataContract]
	public class StatusLimitResponseData
	{
		[DataMember(Name = "speeds")]
		public SpeedResponseData[] Speeds { get; set; }

		[DataMember(Name = "status")]
		public string Status { get; set; }

		[DataMember(Name = "statusId")]
		public int StatusId { get; set; }
	}

	[DataContract]
	public class SpeedResponseData
	{
		[DataMember(Name = "label")]
		public string Label { get; set; }
		[DataMember(Name = "speed")]
		public int Speed { get; set; }
		[DataMember(Name = "speedId")]
		public int StatusSpeedId { get; set; }
	}
}
