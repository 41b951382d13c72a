/*
 * Holds a downloaded attachment as a Stream rather than as a byte array.
 */
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class SignAttachmentResponse
	{
		public System.IO.Stream Data { get; set; }
	}
}
