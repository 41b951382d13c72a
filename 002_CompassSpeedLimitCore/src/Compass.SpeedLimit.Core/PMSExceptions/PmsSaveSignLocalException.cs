using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsSaveSignLocalException : Exception
	{
		public PmsSaveSignLocalException(string message) : base(message)
		{
		}

		public PmsSaveSignLocalException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
