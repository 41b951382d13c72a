/*
 * Holds whether the application version is valid, an optional description and the time of the last
 * check.
 */
using System;

namespace Compass.SpeedLimit.Core.Models
{
	public class ApplicationVersionInfo
	{
		public bool IsValid { get; }
		public string Description { get; set; }
		public DateTime LastVersionCheckUtc { get; set; }
		public ApplicationVersionInfo(bool isValid, string lastVersionCheckUtc, string description = null)
		{
			this.IsValid = isValid;
			this.Description = description;
			// DateTime.Parse reads the text with the current culture and throws on null or text it
			// cannot read.
			this.LastVersionCheckUtc = System.DateTime.Parse(lastVersionCheckUtc);
		}
	}
}
