/*
 * Create-sign body plus the PMS sign id. PmsSignId has no DataMember, so contract-based
 * serialization leaves it out.
 */
using System.Runtime.Serialization;

namespace Compass.SpeedLimit.Core.Models
{
	[DataContract]
	public class UpdateSignParameter : CreateSignParameter
	{
		public int? PmsSignId { get; set; }
	}
}
