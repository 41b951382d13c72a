using System;

namespace Compass.SpeedLimit.Core.Models
{
	public class ApplicationVersionInfo
	{
		public bool IsValid { get; }
		public string Description { get; set; }
		public DateTime LastVersionCkeckUtc { get; set; }
		public ApplicationVersionInfo(bool isValid, string lastLoginOnlineUtc, string description = null)
		{
			this.IsValid = isValid;
			this.Description = description;
			this.LastVersionCkeckUtc = System.DateTime.Parse(lastLoginOnlineUtc);
		}
	}
}
