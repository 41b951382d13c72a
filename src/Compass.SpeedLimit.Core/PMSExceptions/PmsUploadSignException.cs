/*
 * Exception type created with a message, optionally with the inner exception that caused it.
 */
using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsUploadSignException : Exception
	{
		public PmsUploadSignException(string message) : base(message)
		{
		}

		public PmsUploadSignException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
