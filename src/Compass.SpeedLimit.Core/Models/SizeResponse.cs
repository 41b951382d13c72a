/*
 * Reply that lists sign size options. Each entry pairs signSizeId with a text label, sent under
 * the key size and read into SizeLabel. Data can be replaced after construction.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class SizeResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public SizeResponseData[] Data { get; set; }

		public SizeResponse(bool success, SizeResponseData[] data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}

	[DataContract]
	public class SizeResponseData
	{
		[DataMember(Name = "signSizeId")]
		public int SignSizeId { get; set; }

		[DataMember(Name = "size")]
		public string SizeLabel { get; set; }
	}
}
