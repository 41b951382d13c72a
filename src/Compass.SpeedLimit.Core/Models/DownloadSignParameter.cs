/*
 * Request body that carries the last-checked UTC time, as text, under lastCheckedDateTimeUtc.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class DownloadSignParameter
	{
		[DataMember(Name = "lastCheckedDateTimeUtc")]
		public string LastCheckedDateTimeUtc { get; set; }
	}
}
