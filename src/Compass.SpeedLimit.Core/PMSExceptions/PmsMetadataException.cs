/*
 * Exception type built from a message alone, or from a message plus the inner exception that
 * caused it.
 */
using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsMetadataException : Exception
	{
		public PmsMetadataException(string message) : base(message)
		{
		}

		public PmsMetadataException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
