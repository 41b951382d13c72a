/*
 * Typed reply to a create-sign call. It holds the success flag and message from SimpleResponse
 * plus a data object with the new sign's server id.
 */
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class CreateSignResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public CreateSignDataContract Data { get; private set; }

		public CreateSignResponse(bool success, CreateSignDataContract data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}

	[DataContract]
	public class CreateSignDataContract
	{
		/// <summary>
		/// The setter is private, so the id is set only through the constructor below.
		/// </summary>
		[DataMember(Name = "signId")]
		public int SignId { get; private set; }

		public CreateSignDataContract(int signId)
		{
			this.SignId = signId;
		}
	}
}
