/*
 * Base reply with a success flag and a message, both set only through the constructor. The typed
 * replies derive from it and add a data member.
 */
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class SimpleResponse
	{
		[DataMember(Name = "success")]
		public bool Success { get; private set; }

		[DataMember(Name = "message")]
		public string ErrorMessage { get; private set; }

		public SimpleResponse(bool success, string errorMessage)
		{
			this.Success = success;
			this.ErrorMessage = errorMessage;
		}
	}
}
