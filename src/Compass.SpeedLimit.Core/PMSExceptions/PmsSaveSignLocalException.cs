/*
 * Plain exception type carrying just a message; it adds no members.
 */
using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsSaveSignLocalException : Exception
	{
		public PmsSaveSignLocalException(string message) : base(message)
		{
		}
	}
}
