/*
 * Holds an attachment's content type, file name and bytes. MobileSignAttachmentId has no
 * DataMember, so contract-based serialization skips it.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class SignAttachment
	{
		[DataMember(Name = "contentType")]
		public string ContentType { get; set; }

		[DataMember(Name = "fileName")]
		public string FileName { get; set; }

		[DataMember(Name = "data")]
		public byte[] Data { get; set; }

		public Guid MobileSignAttachmentId { get; set; }
	}
}
