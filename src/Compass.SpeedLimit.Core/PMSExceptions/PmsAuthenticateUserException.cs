/*
 * Exception for a failed PMS user authentication that carries a PmsErrorCode. Each of the three
 * constructors sets the code, with an optional message and inner exception, and the code cannot
 * change afterwards.
 */
using Compass.Pms.Authentication.Models;
using System;

namespace Compass.SpeedLimit.Core.PMSExceptions
{
	public class PmsAuthenticateUserException : Exception
	{
		public PmsErrorCode ErrorCode { get; private set; }

		public PmsAuthenticateUserException(PmsErrorCode errorCode)
		{
			this.ErrorCode = errorCode;
		}

		public PmsAuthenticateUserException(string message, PmsErrorCode errorCode) : base(message)
		{
			this.ErrorCode = errorCode;
		}

		public PmsAuthenticateUserException(string message, Exception inner, PmsErrorCode errorCode) : base(message, inner)
		{
			this.ErrorCode = errorCode;
		}
	}
}
