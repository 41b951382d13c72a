/*
 * Plain exception type carrying a message and the causing inner exception.
 */
using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsDownloadSignsException : Exception
	{
		public PmsDownloadSignsException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
