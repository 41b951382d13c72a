/*
 * Plain exception type that carries only a message, with no inner exception.
 */
using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsLocalUserNotFoundException : Exception
	{
		public PmsLocalUserNotFoundException(string message) : base(message)
		{
		}
	}
}
