/*
 * Reply that lists mounting options, each with a label and an id that parallel Name and PmsId on
 * Mounting. The id key is written as MountingId with a capital letter, unlike the camelCase keys
 * elsewhere.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class MountingResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public MoundingResponseData[] Data { get; set; }

		public MountingResponse(bool success, MoundingResponseData[] data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}

	[DataContract]
	public class MoundingResponseData
	{
		[DataMember(Name = "label")]
		public string Label { get; set; }
		[DataMember(Name = "MountingId")]
		public int MountingId { get; set; }
	}
}
