/*
 * Typed reply whose data field is a single Guid, set once through the constructor together with
 * the success flag and message.
 */
using System;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class GuidResponse : SimpleResponse
	{
		[DataMember(Name = "data")]
		public Guid Data { get; private set; }

		public GuidResponse(bool success, Guid data, string errorMessage) : base(success, errorMessage)
		{
			this.Data = data;
		}
	}
}
