/*
 * Message-only exception type; catching it tells these failures apart from others.
 */
using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsSyncException : Exception
	{
		public PmsSyncException(string message) : base(message)
		{
		}
	}
}
